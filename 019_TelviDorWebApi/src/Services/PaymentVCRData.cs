/*
 * Holds one payment entry for a register: a string id, a PaymentType and a decimal amount, set in
 * the constructor and still publicly settable afterwards.
 */
using TelviDor.Domain.Enumerations;

namespace TelviDor.WebApi.Services
{
    internal class PaymentVCRData
    {
        public PaymentVCRData(string guidId, PaymentType paymentType, decimal amount)
        {
            PaymentType = paymentType;
            Amount = amount;
            GuidId = guidId;
        }

        public string GuidId { get; set; }
        public PaymentType PaymentType { get; set; }
        public decimal Amount { get; set; }
    }
}
