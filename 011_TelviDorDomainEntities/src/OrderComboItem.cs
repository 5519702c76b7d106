using TelviDor.Domain.Entities.Common;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// One product inside a combo order line, with its quantity per combo.
    /// </summary>
    public class OrderComboItem : BaseEntity
    {
        public int OrderItemId { get; set; }
        public OrderItem OrderItem { get; set; }
        public int ProductId { get; set; }
        public Product Product { get; set; }

        [Column(TypeName = "decimal(16, 5)")]
        public decimal Qty { get; set; }

        public static OrderComboItem Create(decimal qty, int productId) =>
            new OrderComboItem { Qty = qty, ProductId = productId };
    }
}
