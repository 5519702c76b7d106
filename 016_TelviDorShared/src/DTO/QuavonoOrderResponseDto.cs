/*
 * Pairs a QR code link with the external order id; the constructor sets both.
 */
namespace TelviDor.Shared.DTO;

public class QuavonoOrderResponseDto
{
    public QuavonoOrderResponseDto(string qrCodeUrl, string evnovikOrderId)
    {
        QrCodeUrl = qrCodeUrl;
        EvnovikOrderId = evnovikOrderId;
    }
    public string EvnovikOrderId { get; set; }
    public string QrCodeUrl { get; set; }
}
