/*
 * Open-shift reply carrying the new shift's ID and its fiscal shift ID, both as integers.
 */
using Newtonsoft.Json;

namespace TelviDor.VCR.Models.Smartone
{
    public class OpenShiftResponse: SmartoneBaseResponse
    {
        [JsonProperty("shiftID")]
        public int ShiftID { get; set; }

        [JsonProperty("fiscalShiftID")]
        public int FiscalShiftID { get; set; }
    }
}
