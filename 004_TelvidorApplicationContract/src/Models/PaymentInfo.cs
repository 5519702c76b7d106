/*
 * Payment amounts for an order, namely total, item total, delivery price and change, with the
 * payment method given as a string id.
 */
namespace Telvidor.Application.Contract.Models
{
    public class PaymentInfo
    {
        public decimal Total { get; set; }

        public decimal ItemTotal { get; set; }

        public decimal DeliveryPrice { get; set; }

        public decimal Change { get; set; }

        public string PaymentMethodGuidId { get; set; }
    }
}
