/*
 * A pre-order reserved for a time, with totals, discount, delivery and service values, its worker
 * and shift, an optional customer, address, table and order, and its prepayments and item lines.
 * SyncId gets a fresh Guid on each new instance.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class PreOrder : BaseEntity, INeedSync
    {
        public DateTime ReservedAt { get; set; }
        public DateTime CreatedAt { get; set; }
        public string Comment { get; set; }
        [Column(TypeName = "decimal(16, 5)")]
        public decimal Total { get; set; }
        [Column(TypeName = "decimal(16, 5)")]
        public decimal DiscountPercent { get; set; }
        /// <summary>
        /// This attribute applies to DiscountAmount below; the blank line between them does not
        /// detach it.
        /// </summary>
        [Column(TypeName = "decimal(16, 5)")]

        public decimal DiscountAmount { get; set; }
        [Column(TypeName = "decimal(16, 5)")]
        public decimal DiscountTotal { get; set; }


        [Column(TypeName = "decimal(16, 5)")]
        public decimal DeliveryPrice { get; set; }
        /// <summary>
        /// Likewise this attribute types ServicePercentage, despite the blank line.
        /// </summary>
        [Column(TypeName = "decimal(16, 5)")]

        public decimal ServicePercentage { get; set; }
        /// <summary>
        /// A flag stored apart from DeliveryPrice; nothing in this type adds the delivery price
        /// into Total.
        /// </summary>
        public bool DeliveryPriceIncluded { get; set; }

        public Order Order { get; set; }
        /// <summary>
        /// Nullable, so a pre-order can exist with no linked Order.
        /// </summary>
        public int? OrderId { get; set; }
        public int WorkerId { get; set; }
        public Worker Worker { get; set; }

        public int? CanceledWorkerId { get; set; }
        public Worker CanceledWorker { get; set; }

        public PreOrderState State { get; set; }
        public OrderType OrderType { get; set; }
        /// <summary>
        /// Nullable, yet every constructed instance gets Guid.NewGuid(), so it is null only when
        /// set so.
        /// </summary>
        public Guid? SyncId { get; set; } = Guid.NewGuid();

        public bool NeedSync { get; set; }
        /// <summary>
        /// CustomerId and CustomerAddressId are independent nullable ids; nothing here checks that
        /// the address belongs to the customer.
        /// </summary>
        public int? CustomerId { get; set; }
        public int? CustomerAddressId { get; set; }

        public int? TableModelId { get; set; }

        public TableModel TableModel { get; set; }

        public int WorkerShiftId { get; set; }

        public WorkerShift WorkerShift { get; set; }

        public Customer Customer { get; set; }

        public CustomerAddress CustomerAddress { get; set; }

        public ICollection<PrePayment> PrePayments { get; set; }
        public ICollection<PreOrderItem> PreOrderItems { get; set; }
    }
}
