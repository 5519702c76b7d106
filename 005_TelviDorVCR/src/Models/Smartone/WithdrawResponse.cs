/*
 * Withdrawal result that adds a numeric document id and a fiscal id to the SmartoneBaseResponse
 * fields.
 */
using Newtonsoft.Json;

namespace TelviDor.VCR.Models.Smartone
{
    public class WithdrawResponse : SmartoneBaseResponse
    {
        [JsonProperty("documentID")]
        public int DocumentId { get; set; }
        
        [JsonProperty("fiscalID")]
        public string FiscalId { get; set; }
    }
}
