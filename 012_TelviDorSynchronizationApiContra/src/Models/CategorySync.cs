/*
 * Category record whose properties Json.NET reads and writes under the snake_case keys in their
 * attributes, with Id inherited from SyncBase.
 */
using Newtonsoft.Json;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class CategorySync : SyncBase
    {
        [JsonProperty("title")]
        public string Title { get; set; }
        [JsonProperty("image")]
        public string ImageBase64 { get; set; }
        /// <summary>
        /// Written under parent_id, not under a key matching the property name.
        /// </summary>
        [JsonProperty("parent_id")]
        public int? ProductCategoryId { get; set; }
        [JsonProperty("is_deleted")]
        public bool IsDeleted { get; set; }

        [JsonProperty("in_sale")]
        public bool InSale { get; set; }

    }
}
