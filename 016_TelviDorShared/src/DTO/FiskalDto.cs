/*
 * Holds fiscal data as four strings: FiscalSign, RecipeNumber, TerminalId and QrCodeURL.
 */
namespace TelviDor.Shared.DTO
{
    public class FiskalDto
    {
        public string FiscalSign { get; set; }
		
        public string RecipeNumber { get; set; }
		
        public string TerminalId { get; set; }

        public string QrCodeURL { get; set; }
    }
}
