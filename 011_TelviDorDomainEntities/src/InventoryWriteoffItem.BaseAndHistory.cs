/*
 * Inventory write-off lines: the base class holds, for one ingredient, the actual, warehouse and
 * write-off quantities at five decimal places. The history subclass adds the link to an
 * InventoryWriteoffHistory through its id.
 */
using System.ComponentModel.DataAnnotations.Schema;
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    public class InventoryWriteoffItemBase : BaseEntity
    {
        [Column(TypeName = "decimal(16, 5)")] public decimal ActualCount { get; set; }
        [Column(TypeName = "decimal(16, 5)")] public decimal WarehouseCount { get; set; }
        /// <summary>
        /// WriteoffCount is stored as given; nothing here derives it from ActualCount or
        /// WarehouseCount.
        /// </summary>
        [Column(TypeName = "decimal(16, 5)")] public decimal WriteoffCount { get; set; }
        public int IngredientId { get; set; }
        public Ingredient Ingredient { get; set; }
        public int ArticulId { get; set; }
    }

    public class InventoryWriteoffItemHistory : InventoryWriteoffItemBase
    {
        public InventoryWriteoffHistory InventoryWriteoffHistory { get; set; }

        public int InventoryWriteoffHistoryId { get; set; }
    }
}
