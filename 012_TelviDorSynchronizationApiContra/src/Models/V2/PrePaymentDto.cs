/*
 * Records one prepayment toward a pre-order, linked by PreOrderId, with amount, payment method
 * GuidId, worker and shift. CanceledAt, CanceledWorkerShiftId and CanceledWorkerId are nullable.
 * It has no Url and does not implement IDto. PreOrderDto.PrePayments holds it.
 */
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class PrePaymentDto
    {
        public int Id { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime? CanceledAt { get; set; }

        public decimal PaymentAmount { get; set; }

        public string PaymentMethodGuidId { get; set; }

        public int WorkerShiftId { get; set; }

        public int WorkerId { get; set; }

        public int? CanceledWorkerShiftId { get; set; }

        public int? CanceledWorkerId { get; set; }

        public Guid? SyncId { get; set; }

        public int PreOrderId { get; set; }

        public int State { get; set; }
    }
}
