/*
 * Base body for EPOS requests. Each new instance copies its Token from DefaultToken as that field
 * stands at construction.
 */
using Newtonsoft.Json;

namespace TelviDor.VCR.Models.EPOS
{
    public class EPosBaseRequest
    {
        [JsonProperty("method")]
        public string Method { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; } = DefaultToken;
        public static string DefaultToken = "YOUR_EPOS_TOKEN";
    }
}
