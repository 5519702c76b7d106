/*
 * Records a payment by a worker against an order debt, with an optional shift id. Url always
 * returns the fixed path "orderdebt/payed".
 */
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class PayedOrderDebtDto : IDto
    {
        public int Id { get; set; }
        public DateTime CreatedAt { get; set; }
        public decimal Amount { get; set; }
        public int WorkerId { get; set; }
        public int OrderDebtId { get; set; }
        public int? WorkerShiftId { get; set; }
        public string PaymentMethodGuidId { get; set; }

        public string Url { get { return "orderdebt/payed"; } }
    }
}
