/*
 * One payment on an order: amount, method id and title. ReportOrderV2 hands these out as
 * IPaymentMethodData through IPaymentMethodCollection.
 */
namespace TelviDor.Shared.Models
{
    public class ReportOrderPaymentType : IPaymentMethodData
    {
        public ReportOrderPaymentType()
        {
        }

        public ReportOrderPaymentType(decimal amount, int paymentMethodId, string paymentTitle)
        {
            Amount = amount;
            PaymentMethodId = paymentMethodId;
            PaymentTitle = paymentTitle;
        }

        public decimal Amount { get; set; }
        public int PaymentMethodId { get; set; }
        public string PaymentTitle { get; set; }
    }
}
