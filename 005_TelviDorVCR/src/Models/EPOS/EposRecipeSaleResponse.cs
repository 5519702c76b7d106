/*
 * Receipt identity fields returned by EPOS. The sale response adds qrCodeURL on top of them.
 * EPosRefund sends the base type under refundInfo.
 */
using Newtonsoft.Json;

namespace TelviDor.VCR.Models.EPOS
{
    public class EposRecipeSaleResponse : EPosRecipeInfoMessage
    {
        [JsonProperty("qrCodeURL")]
        public string QrCodeUrl { get; set; }   
    }

    public class EPosRecipeInfoMessage
    {
        [JsonProperty("terminalId")]
        public string TerminalId { get; set; }
        [JsonProperty("receiptSeq")]
        public string ReceiptSeq { get; set; }
        [JsonProperty("fiscalSign")]
        public string FiscalSign { get; set; }
        [JsonProperty("dateTime")]
        public string DateTime { get; set; }
    }
}
