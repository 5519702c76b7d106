using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System;
using System.Collections.Generic;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// Products given back from a closed order. With ReturnToWarehouse the ingredients go back to
    /// stock through the ingredient lines; the money paid back is the return payment.
    /// </summary>
    public class OrderReturn : BaseEntity, INeedSync
    {
        public int OrderId { get; set; }
        public Order Order { get; set; }
        public DateTime ReturnDate { get; set; }
        public DateTime? CanceledDate { get; set; }
        public string Reason { get; set; }
        public bool ReturnToWarehouse { get; set; }
        public OrderReturnStatus Status { get; set; }
        public int CreatedById { get; set; }
        public Worker CreatedBy { get; set; }
        public int? CanceledById { get; set; }
        public Worker CanceledBy { get; set; }
        public int WorkerShiftId { get; set; }
        public WorkerShift WorkerShift { get; set; }
        public bool NeedSync { get; set; }
        public Guid SyncId { get; set; } = Guid.NewGuid();

        public List<OrderReturnLine> OrderReturnLines { get; set; }
        public List<OrderReturnIngredientLine> OrderReturnIngredientLines { get; set; }
        public OrderReturnPayment OrderReturnPayment { get; set; }
    }
}
