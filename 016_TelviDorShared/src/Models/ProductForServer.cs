/*
 * Binds a product record with price, cost, stock count, category, visibility flag and photo data.
 * ServerImageTitle reads the first entry of the photo list and takes no part in JSON.
 */
using System.Collections.Generic;
using System.Linq;
using TelviDor.Domain.Entities;
using Newtonsoft.Json;

namespace TelviDor.Shared.Models
{
    public class ProductForServer
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("title")]
        public string Title { get; set; }
        [JsonProperty("price")]
        public double Price { get; set; }
        [JsonProperty("self_price")]
        public double SelfPrice { get; set; }
        [JsonProperty("count")]
        public double Count { get; set; }
        /// <summary>
        /// Bound from photo_bool, a flag kept alongside the photo and photo_name texts.
        /// </summary>
        [JsonProperty("photo_bool")]
        public bool ImageChanged { get; set; }
        [JsonProperty("category_id")]
        public int CategoryId { get; set; }
        [JsonProperty("photo")]
        public string Photo { get; set; }
        [JsonProperty("photo_name")]
        public string PhotoName { get; set; }
        [JsonProperty("is_show")]
        public bool DisplayGlobally { get; set; }
        [JsonProperty("product_photo_obj")]
        public IEnumerable<ProductPhotoServer> Images { get; set; }

        /// <summary>
        /// Null when Images is null or empty, or when its first entry has no photo. Later entries
        /// are never read.
        /// </summary>
        [JsonIgnore]
        public string ServerImageTitle => Images?.FirstOrDefault()?.ServerImageTitle;
    }

    public class ProductPhotoServer
    {
        [JsonProperty("photo")]
        public string ServerImageTitle { get; set; }
    }
}
