/*
 * Holds the state of an external payment for an order: ids on both sides, checkout URL,
 * transaction, time, status, card data, a closure flag and the external payment status enum.
 */
using TelviDor.Domain.Enumerations;
using System;

namespace TelviDor.Shared.DTO
{
    public class QuavonoDataDto
    {
        public string EvnovikOrderId { get; set; }
        public string QuavonoOrderId { get; set; }
        public string CheckoutUrl { get; set; }
        public string Transaction { get; set; }
        public DateTime PermormTime { get; set; }
        public string Status { get; set; }
        public string PaymentSystem { get; set; }
        public int PaymentId { get; set; }
        public string CardType { get; set; }
        public string OTP { get; set; }
        public int OrderId { get; set; }
        public bool OrderClosed { get; set; }
        public int QuavonoOrderPaymentId { get; set; }
        /// <summary>
        /// Kept beside the raw Status string; nothing here keeps the two in step.
        /// </summary>
        public ExternalPaymentStatus ExternalPaymentStatus { get; set; }
    }
}
