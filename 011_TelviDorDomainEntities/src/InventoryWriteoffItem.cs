/*
 * Write-off line that adds, on top of the shared item fields, a link to its parent
 * InventoryWriteoff and the ingredient self-price at five decimal places.
 */
using TelviDor.Domain.Entities.Common;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class InventoryWriteoffItem : InventoryWriteoffItemBase
    {
        public InventoryWriteoff InventoryWriteoff { get; set; }
        public int InventoryWriteoffId { get; set; }
        [Column(TypeName = "decimal(16, 5)")]
        public decimal IngredientSelfPrice { get; set; }
    }
}
