/*
 * Holds two strings, Url and Link, for a QR payment.
 */
namespace TelviDor.Shared.DTO
{
    public class EvnovikQrPaymentDto
    {
        public string Url { get; set; }
        public string Link { get; set; }
    }
}
