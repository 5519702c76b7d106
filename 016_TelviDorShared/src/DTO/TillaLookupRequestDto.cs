/*
 * Carries QR data and a customer code for a customer lookup.
 */
namespace TelviDor.Shared.DTO
{
    public class TillaLookupRequestDto
    {
        public string QrData { get; set; }
        public string CustomerCode { get; set; }
    }
}
