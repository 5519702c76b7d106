/*
 * Shift-check reply whose open flag arrives as a string rather than a bool.
 */
using Newtonsoft.Json;

namespace TelviDor.VCR.Models.Smartone
{
    public class CheckShiftResponse: SmartoneBaseResponse
    {
        [JsonProperty("shiftId")]
        public int ShiftId { get; set; }

        [JsonProperty("isShiftOpen")]
        public string IsShiftOpen { get; set; }

        /// <summary>
        /// The value is compared after lowercasing, so "True" counts as open and a null value
        /// yields false.
        /// </summary>
        public bool IsOpen => IsShiftOpen?.ToLower() == "true";
    }
}
