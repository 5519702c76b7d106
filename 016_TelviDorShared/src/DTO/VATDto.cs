/*
 * VAT settings: whether VAT applies and its percentage as a decimal.
 */
namespace TelviDor.Shared.DTO
{
    public class VATDto
    {
        public bool UseVAT { get; set; }

        public decimal VATPercent { get; set; }
    }
}
