/*
 * One payment on an order. GuidId is a string, not a Guid, so no format is checked, and IsPrepay
 * marks a prepayment.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class OrderPaymentDto
    {
        public int Id { get; set; }

        public decimal PaymentAmount { get; set; }

        public string GuidId { get; set; }

        public int OrderId { get; set; }

        public bool IsPrepay { get; set; }
    }
}
