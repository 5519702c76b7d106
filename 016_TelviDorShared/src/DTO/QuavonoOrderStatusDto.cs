/*
 * Wraps an external payment status. The only constructor takes that status.
 */
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.DTO
{
    public class QuavonoOrderStatusDto
    {
        public QuavonoOrderStatusDto(ExternalPaymentStatus paymentStatus)
        {
            PaymentStatus = paymentStatus;
        }

        public ExternalPaymentStatus PaymentStatus { get; set; }
    }
}
