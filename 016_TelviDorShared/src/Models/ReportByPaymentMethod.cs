/*
 * Amount taken by one payment method, together with the method's id, title and payment type.
 */
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.Models
{
    public class ReportByPaymentMethod
    {
        /// <summary>
        /// The only constructor requires all four values; the class has no parameterless
        /// constructor.
        /// </summary>
        public ReportByPaymentMethod(int paymentMethodId, string paymentTitle, PaymentType paymentType, decimal amount)
        {
            PaymentMethodId = paymentMethodId;
            PaymentTitle = paymentTitle;
            PaymentType = paymentType;
            Amount = amount;
        }

        public int PaymentMethodId { get; set; }
        public string PaymentTitle { get; set; }
        public PaymentType PaymentType { get; set; }
        public decimal Amount { get; set; }
    }
}
