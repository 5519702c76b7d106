/*
 * Result of GetReceiptInfo, wrapping the receipt's identity fields.
 */
namespace TelviDor.VCR.Models.EPOS
{
    public class EPosRecipeInfo
    {
        public EPosRecipeInfoMessage Message { get; set; }
    }
}
