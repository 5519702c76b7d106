/*
 * Sale reply that adds, on top of the shared status fields, the document and fiscal identifiers,
 * the document and print times, card details (rrn, auth, card_num), the check number, the shift's
 * order count and a fiscal URL.
 */
using Newtonsoft.Json;

namespace TelviDor.VCR.Models.Smartone
{
    public class SmartoneSaleResponse: SmartoneBaseResponse
    {
        /// <summary>
        /// DocumentID, DocStatus and ShiftOrdersCnt are integers, so a missing key leaves them at
        /// 0, the same as a real 0.
        /// </summary>
        [JsonProperty("documentID")]
        public int DocumentID { get; set; }

        [JsonProperty("fiscalID")]
        public string FiscalID { get; set; }

        [JsonProperty("fiscalNum")]
        public string FiscalNum { get; set; }

        [JsonProperty("docTime")]
        public string DocTime { get; set; }

        [JsonProperty("printTime")]
        public string PrintTime { get; set; }

        [JsonProperty("docStatus")]
        public int DocStatus { get; set; }

        [JsonProperty("rrn")]
        public string Rrn { get; set; }

        [JsonProperty("auth")]
        public string Auth { get; set; }

        [JsonProperty("card_num")]
        public string CardNum { get; set; }

        [JsonProperty("checkNum")]
        public string CheckNum { get; set; }

        [JsonProperty("shiftOrdersCnt")]
        public int ShiftOrdersCnt { get; set; }

        [JsonProperty("fiscalUrl")]
        public string FiscalUrl { get; set; }
    }
}
