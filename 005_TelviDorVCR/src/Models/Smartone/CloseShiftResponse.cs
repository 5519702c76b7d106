/*
 * Close-shift reply that adds the fiscal shift ID, kept as a string.
 */
using Newtonsoft.Json;

namespace TelviDor.VCR.Models.Smartone
{
    public class CloseShiftResponse: SmartoneBaseResponse
    {
        [JsonProperty("fiscalShiftID")]
        public string FiscalShiftID { get; set; }
    }
}
