/*
 * Generic request envelope made of a method name and a typed params object.
 */
using Newtonsoft.Json;

namespace TelviDor.VCR.Models.YesPos
{
    public class YesPosRequest<TData>
    {
        [JsonProperty("method")]
        public string Method { get; set; }

        [JsonProperty("params")]
        public TData Params { get; set; }
    }
}
