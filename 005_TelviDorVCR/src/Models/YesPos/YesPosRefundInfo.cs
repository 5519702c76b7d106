/*
 * Identifies the original receipt for a refund by terminal, receipt sequence, date-time and fiscal
 * sign, all held as strings.
 */
using Newtonsoft.Json;

namespace TelviDor.VCR.Models.YesPos
{
    public class YesPosRefundInfo
    {
        [JsonProperty("TerminalID")]
        public string TerminalId { get; set; }

        /// <summary>
        /// The property is named RecipeSeq, but it is written as "ReceiptSeq".
        /// </summary>
        [JsonProperty("ReceiptSeq")]
        public string RecipeSeq { get; set; }

        [JsonProperty("DateTime")]
        public string DateTime { get; set; }

        [JsonProperty("FiscalSign")]
        public string FiscalSign { get; set; }
    }
}
