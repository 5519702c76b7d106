/*
 * Wraps a single product photo string bound from the "photo" key.
 */
using Newtonsoft.Json;

namespace TelviDor.Shared.Models
{
    public class CallCenterProductImage
    {
        [JsonProperty("photo")]
        public string Photo { get; set; }
    }
}
