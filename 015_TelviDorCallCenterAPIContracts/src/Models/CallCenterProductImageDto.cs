/*
 * Holds one product image's server title, read from the photo key.
 */
using Newtonsoft.Json;

namespace TelviDor.CallCenterAPI.Contracts.Models
{
    public class CallCenterProductImageDto
    {
        [JsonProperty("photo")]
        public string ServerImageTitle { get; set; }
    }
}
