/*
 * Joins two products, Product and ComboItem, with a decimal(16, 5) Count, and holds each side both
 * as a navigation property and as an int id.
 */
using TelviDor.Domain.Entities.Common;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class ProductComboItem : BaseEntity
    {
        [Column(TypeName = "decimal(16, 5)")]
        public decimal Count { get; set; }

        public virtual Product ComboItem { get; set; }
        public int ComboItemId { get; set; }        

        public virtual Product Product { get; set; }
        public int ProductId { get; set; }
    }
}
