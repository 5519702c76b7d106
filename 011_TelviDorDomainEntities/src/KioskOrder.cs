/*
 * Holds one kiosk self-service order record. It is tied to an Order through OrderId and carries a
 * state, an idempotency string, a flag for an uncertain payment, and nullable timestamps for the
 * last payment attempt, payment, fulfilment and cancellation.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// AI Pos self service order
    /// </summary>
    public class KioskOrder : BaseEntity
    {
        public int OrderId { get; set; }
        public Order Order { get; set; }
        public string IdempotencyId { get; set; }
        public KioskOrderState State { get; set; }
        public bool PaymentUncertain { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime? LastPaymentAttemptAt { get; set; }
        public DateTime? PaidAt { get; set; }
        public DateTime? FulfilledAt { get; set; }
        public DateTime? CanceledAt { get; set; }
    }
}
