/*
 * Records one payment made against an order debt: when it was made, the amount as decimal(16, 5),
 * the worker, the payment method and, optionally, the worker shift. NeedSync marks the row for
 * synchronization.
 */
using TelviDor.Domain.Entities.Common;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class PayedOrderDebt : BaseEntity, INeedSync, ISyncable, IStoreRemove
    {
        public DateTime Created { get; set; }

        [Column(TypeName = "decimal(16, 5)")]
        public decimal Amount { get; set; }


		public int WorkerId { get; set; }
		public Worker Worker { get; set; }

		public int OrderDebtId { get; set; }
        public OrderDebt OrderDebt { get; set; }

        public int? WorkerShiftId { get; set; }
        public WorkerShift WorkerShift { get; set; }

        public PaymentMethod PaymentMethod { get; set; }
        public int PaymentMethodId { get; set; }

        public bool NeedSync { get; set; }
    }
}
