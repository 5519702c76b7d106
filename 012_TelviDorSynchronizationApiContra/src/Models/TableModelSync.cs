/*
 * Table record with title, deletion flag and the id of the hall it belongs to.
 */
using Newtonsoft.Json;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class TableModelSync : SyncBase
    {
        [JsonProperty("title")]
        public string Title { get; set; }
        [JsonProperty("hall")]
        public int HallId { get; set; }
        [JsonProperty("is_deleted")]
        public bool IsDeleted { get; set; }
    }
}
