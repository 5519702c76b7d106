/*
 * Implements IPaymentDto as a plain holder of one payment: id, order id, string GuidId, amount,
 * payment method id and PaymentType. The constructor sets all six properties without checking
 * them, so a zero id or a negative amount passes through unchanged.
 */
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.DTO
{
    public class DefaultPaymentDto : IPaymentDto
    {
        public DefaultPaymentDto(int id,
            int orderId,
            string guidId,
            decimal paymentAmount,
            int paymentMethodId,
            PaymentType paymentType)
        {
            Id = id;
            OrderId = orderId;
            GuidId = guidId;
            PaymentAmount = paymentAmount;
            PaymentMethodId = paymentMethodId;
            PaymentType = paymentType;
        }

        public int Id { get; set; }
        public int OrderId { get; set; }
        public string GuidId { get; set; }
        public decimal PaymentAmount { get; set; }
        public int PaymentMethodId { get; set; }
        public PaymentType PaymentType { get; set; }
    }
}
