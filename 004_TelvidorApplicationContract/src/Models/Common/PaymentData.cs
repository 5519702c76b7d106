/*
 * Mutable record of one payment on an order. A single constructor sets all eight stored
 * properties, and IsCorporate is derived from GuidId.
 */
using TelviDor.Domain.Enumerations;

namespace Telvidor.Application.Contract.Models.Common
{
    public class PaymentData : IPaymentData
    {
        /// <summary>
        /// id, orderId and paymentMethodId are all int, so swapped arguments compile silently.
        /// isPrepay is stored as IsPrePay.
        /// </summary>
        public PaymentData (
                            int id,
                            int orderId,
                            string guidId,
                            decimal paymentAmount,
                            int paymentMethodId,
                            string title,
                            PaymentType paymentType,
                            bool isPrepay)
        {
            Id = id;
            OrderId = orderId;
            GuidId = guidId;
            PaymentAmount = paymentAmount;
            PaymentMethodId = paymentMethodId;
            Title = title;
            PaymentType = paymentType;
            IsPrePay = isPrepay;
        }

        public int Id
        {
            get;
            set;
        }

        public int OrderId
        {
            get; 
            set;
        }

        public string GuidId
        {
            get;
            set;
        }

        public decimal PaymentAmount
        {
            get; 
            set;
        }

        public int PaymentMethodId
        {
            get;
            set;
        }

        public bool IsPrePay
        {
            get;
            set;
        }

        public string Title
        {
            get; 
            set;
        }

        public PaymentType PaymentType
        {
            get;
            set;
        }


        /// <summary>
        /// Computed on every read by an exact ordinal comparison with one fixed GUID text. A null
        /// GuidId, or the same GUID written in other letter case or with braces, gives false.
        /// </summary>
        public bool IsCorporate => "6A71A746-DF4D-4AE8-8612-5C4A84E39FDC" == GuidId;
    }
}
