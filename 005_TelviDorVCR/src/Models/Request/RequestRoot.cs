/*
 * JSON-RPC request envelope with a per-request auth value. The id defaults to 1 and jsonrpc to
 * VCRConstants.JSONRPC, and the generic form adds "params".
 */
using Newtonsoft.Json;

namespace TelviDor.VCR.Models.Request
{
    public class RequestRoot
    {
        [JsonProperty("id")]
        public int Id { get; set; } = 1;
        
        [JsonProperty("method")]
        public string Method { get; set; }
        
        [JsonProperty("auth")]
        public string Auth { get; set; }
        
        [JsonProperty("jsonrpc")]
        public string Jsonrpc { get; set; } = VCRConstants.JSONRPC;
    }

    public class RequestRoot<T> : RequestRoot
    {
        [JsonProperty("params")]
        public T Params { get; set; }
    }
}
