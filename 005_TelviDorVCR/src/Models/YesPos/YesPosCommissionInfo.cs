/*
 * Commission details whose TIN and PINFL values go out under keys of the same names.
 */
using Newtonsoft.Json;

namespace TelviDor.VCR.Models.YesPos
{
    public class YesPosCommissionInfo
    {
        [JsonProperty("TIN")]
        public string TIN { get; set; }

        [JsonProperty("PINFL")]
        public string PINFL { get; set; }
    }
}
