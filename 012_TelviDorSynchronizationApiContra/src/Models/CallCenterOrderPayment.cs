/*
 * One payment toward an order: a method identifier held as a string, an amount, and the owning
 * OrderId.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class CallCenterOrderPayment
    {
        public int Id { get; set; }
        public string PaymentMethodGuidId { get; set; }
        public decimal PaymentAmount { get; set; }

        public int OrderId { get; set; }
    }
}
