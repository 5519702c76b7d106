/*
 * Product record with title, price, sale, deletion and combo flags and the category it belongs to,
 * each under the JSON key in its attribute.
 */
using Newtonsoft.Json;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class ProductSync : SyncBase
    {
        [JsonProperty("title")]
        public string Title { get; set; }
        [JsonProperty("price")]

        public decimal Price { get; set; }
        [JsonProperty("in_sale")]
        public bool InSale { get; set; }

        /// <summary>
        /// A plain int, unlike the nullable parent id on CategorySync.
        /// </summary>
        [JsonProperty("category")]
        public int ProductCategoryId { get; set; }
        [JsonProperty("is_deleted")]
        public bool IsDeleted { get; set; }

        [JsonProperty("use_in_service_percentage")]
        public bool UseInServicePercentage { get; set; }

        [JsonProperty("is_combo")]
        public bool IsCombo { get; set; }
    }
}
