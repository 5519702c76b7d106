/*
 * Total amount for one payment method, tagged with its title, id and payment type.
 */
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.DTO
{
    public class PaymentAmountAndType
    {
        /// <summary>
        /// The arguments arrive in a different order from the properties, and totalAmount is stored
        /// in Amount, so positional callers must follow this signature.
        /// </summary>
        public PaymentAmountAndType(PaymentType paymentType, string paymentMethodTitle , int paymentMethodId, decimal totalAmount)
        {
            PaymentMethodTitle = paymentMethodTitle;
            PaymentMethodId = paymentMethodId;
            Amount = totalAmount;
            PaymentType = paymentType;
        }
        public string PaymentMethodTitle { get; set; }

        public int PaymentMethodId { get; set; }

        public PaymentType PaymentType { get; set; }

        public decimal Amount { get; set; }
    }
}
