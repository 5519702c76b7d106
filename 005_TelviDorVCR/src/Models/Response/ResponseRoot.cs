/*
 * Response envelope in which "ok" maps to IsSuccess. Result has no JsonProperty, so Newtonsoft
 * binds it by name without regard to case.
 */
using Newtonsoft.Json;

namespace TelviDor.VCR.Models.Response
{
    public class ResponseRoot
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("ok")]
        public bool IsSuccess { get; set; }
        
        [JsonProperty("jsonrpc")]
        public string Jsonrpc { get; set; }
    }

    public class ResponseRoot<T> : ResponseRoot
    {
        public T Result { get; set; }
    }
}
