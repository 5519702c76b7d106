/*
 * Response carrying a QR code URL, set through the constructor.
 */
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.DTO
{
    public class QrPaymentOrderResponseDto
    {
        public QrPaymentOrderResponseDto(string qrCodeUrl)
        {
            QrCodeUrl = qrCodeUrl;
        }

        public string QrCodeUrl { get; set; }
    }
}
