/*
 * Product payload with prices, count, codes, a combo flag with its component items, a category id
 * and photo fields, each mapped to a snake_case JSON key. Images arrive as a list, and
 * ServerImageTitle exposes the first image's title without being serialized itself.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace TelviDor.CallCenterAPI.Contracts.Models
{
    public class CallCenterProductDto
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
        [JsonProperty("icps")]
        public string Icps { get; set; }
        [JsonProperty("package_code")]
        public string PackageCode { get; set; }
        [JsonProperty("barcode")]
        public string BarCode { get; set; }
        [JsonProperty("is_combo")]
        public bool IsCombo { get; set; }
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
        /// <summary>
        /// Read from product_photo_obj; only the first entry feeds ServerImageTitle.
        /// </summary>
        [JsonProperty("product_photo_obj")]
        public IEnumerable<CallCenterProductImageDto> Images { get; set; }
        [JsonProperty("combo_items")]
        public IEnumerable<CallCenterProductComboItemDto> CallCenterProductComboItems { get; set; }
        [JsonIgnore]
        public string ServerImageTitle
        {
            // Yields null when Images is null, empty, or starts with a null entry; otherwise the
            // first entry's title, e.g. with two images the first one's photo value wins.
            get
            {
                return Images?.FirstOrDefault()?.ServerImageTitle;
            }
        }
    }
}
