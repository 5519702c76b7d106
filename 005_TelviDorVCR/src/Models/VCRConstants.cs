/*
 * Shared strings: the protocol version "2.0" and the sale method name.
 */
namespace TelviDor.VCR.Models
{
    public static class VCRConstants
    {
        public static string JSONRPC = "2.0";

        public static string RecipeMethod = "Receipt.Sale";
    }
}
