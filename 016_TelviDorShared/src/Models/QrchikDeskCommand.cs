/*
 * A desk command about an order payment. It carries the command id, the order and payment sync
 * ids, a type string, the amount and a payment method id held as a string.
 */
using System;

namespace TelviDor.Shared.Models
{
    public class QrchikDeskCommand
    {
        public int CommandId { get; set; }
        public Guid OrderSyncId { get; set; }
        public string Type { get; set; }
        public decimal Amount { get; set; }
        public string PaymentMethodGuidId { get; set; }
        public Guid PaymentSyncId { get; set; }
    }
}
