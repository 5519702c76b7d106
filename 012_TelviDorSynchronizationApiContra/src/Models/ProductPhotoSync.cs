/*
 * Product photo held as a Base64 string under the key image and linked to its product by id.
 */
using Newtonsoft.Json;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class ProductPhotoSync : SyncBase
    {
        [JsonProperty("image")]
        public string Base64 { get; set; }
        [JsonProperty("product")]
        public int ProductId { get; set; }
    }
}
