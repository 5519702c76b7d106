/*
 * One payment total for a shift, tied to a payment method, an account and a payment type. The
 * constructor sets all four values, and they stay settable afterwards.
 */
using TelviDor.Domain.Enumerations;

namespace Telvidor.Application.Contract.Models
{
    public class ShiftPaymentTotal
    {
        /// <summary>
        /// paymentMethodId and accountId are both int, so a swap compiles silently.
        /// </summary>
        public ShiftPaymentTotal(decimal total, int paymentMethodId, int accountId, PaymentType paymentType)
        {
            Total = total;
            PaymentMethodId = paymentMethodId;
            AccountId = accountId;
            PaymentType = paymentType;
        }

        public decimal Total
        {
            get;
            set;
        }
        public int PaymentMethodId
        {
            get;
            set;
        }
        public int AccountId
        {
            get;
            set;
        }

        public PaymentType PaymentType
        {
            get;
            set;
        }
    }
}
