/*
 * Debt left on an order, tied to the order, the customer and the worker. It holds the amount, an
 * optional due date, a comment and the payments made against it.
 */
using TelviDor.Domain.Entities.Common;
using System;
using System.Collections.Generic;

namespace TelviDor.Domain.Entities
{
    public class OrderDebt : BaseEntity, INeedSync, IStoreRemove
    {
        public DateTime? DueDate { get; set; }

        public DateTime Created { get; set; }

        public string Comment { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Column(TypeName = "decimal(16, 5)")]
        public decimal Amount { get; set; }

        public int OrderId { get; set; }
        public bool NeedSync { get; set; }
        public Order Order { get; set; }

        public int CustomerId { get; set; }
        public Customer Customer { get; set; }

        public int WorkerId { get; set; }
        public Worker Worker { get; set; }

        /// <summary>
        /// Set on its own, apart from PayedOrderDebts; nothing in this class sums the payments
        /// against Amount to derive it.
        /// </summary>
        public bool FullyPaid { get; set; }

        public ICollection<PayedOrderDebt> PayedOrderDebts { get; set; }
    }
}
