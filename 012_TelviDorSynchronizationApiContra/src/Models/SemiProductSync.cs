/*
 * Semi-product record with title, integer unit type and deletion flag, each under the JSON key in
 * its attribute.
 */
using Newtonsoft.Json;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class SemiProductSync : SyncBase
    {
        [JsonProperty("title")]
        public string Title { get; set; }
        [JsonProperty("unit_type")]
        public int UnitType { get; set; }
        [JsonProperty("is_deleted")]
        public bool IsDeleted { get; set; }
    }
}
