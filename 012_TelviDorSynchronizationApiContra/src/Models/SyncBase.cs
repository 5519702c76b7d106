/*
 * Base for the sync models, giving each an integer Id under the key id.
 */
using Newtonsoft.Json;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class SyncBase
    {
        [JsonProperty("id")]
        public int Id { get; set; }
    }
}
