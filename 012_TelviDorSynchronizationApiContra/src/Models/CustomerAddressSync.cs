/*
 * Customer address record mapped to snake_case JSON keys; the coordinates travel as strings, and
 * CustomerId goes under the key customer.
 */
using Newtonsoft.Json;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class CustomerAddressSync : SyncBase
    {
        [JsonProperty("address")]
        public string Address { get; set; }
        [JsonProperty("customer")]
        public int CustomerId { get; set; }
        [JsonProperty("latitude")]
        public string Latitude { get; set; }
        [JsonProperty("longitude")]
        public string Longitude { get; set; }
    }
}
