/*
 * Entity for one line of an order return. It holds a product, quantity, unit price and amount as
 * decimal(16, 5), an optional warehouse, and a SyncId generated per instance.
 */
using TelviDor.Domain.Entities.Common;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// One returned product: Amount is Price times Quantity.
    /// </summary>
    public class OrderReturnLine : BaseEntity
    {
        public int OrderReturnId { get; set; }
        public OrderReturn OrderReturn { get; set; }
        public int ProductId { get; set; }
        public Product Product { get; set; }

        [Column(TypeName = "decimal(16, 5)")]
        public decimal Quantity { get; set; }

        [Column(TypeName = "decimal(16, 5)")]
        public decimal Price { get; set; }

        /// <summary>
        /// Amount is stored, not computed, so whoever changes Quantity or Price must set it again.
        /// For example, quantity 2 at price 3.5 gives 7.
        /// </summary>
        [Column(TypeName = "decimal(16, 5)")]
        public decimal Amount { get; set; }

        /// <summary>
        /// Optional warehouse; null when the line records none.
        /// </summary>
        public int? WarehouseId { get; set; }
        public Warehouse Warehouse { get; set; }
        public Guid SyncId { get; set; } = Guid.NewGuid();
    }
}
