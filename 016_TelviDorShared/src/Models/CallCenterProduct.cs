/*
 * Binds a product from snake_case JSON, including combo components and photos; SingleImage picks
 * the first photo and is left out of serialization.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace TelviDor.Shared.Models
{
    public class CallCenterProduct
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("title")]
        public string Title { get; set; }


        /// <summary>
        /// Price and Count are double here, unlike the decimal prices in the order item models.
        /// </summary>
        [JsonProperty("price")]
        public double Price { get; set; }

        [JsonProperty("count")]
        public double Count { get; set; }

        [JsonProperty("category")]
        public int CategoryId { get; set; }

        [JsonProperty("is_show")]
        public bool DisplayGlobally { get; set; }

        [JsonProperty("icps")]
        public string Icps { get; set; }
        [JsonProperty("package_code")]
        public string PackageCode { get; set; }
        [JsonProperty("barcode")]
        public string BarCode { get; set; }

        [JsonProperty("is_combo")]
        public bool IsCombo { get; set; }

        /// <summary>
        /// Lists the parts of a combo, each naming its ComboId, a product and a count.
        /// </summary>
        [JsonProperty("combo_items")]

        public IEnumerable<CallCenterProductComboItem> CallCenterProductComboItems { get; set; }

        [JsonProperty("product_photo_obj")]
        public IEnumerable<CallCenterProductImage> Photos { get; set; }

        /// <summary>
        /// Null when Photos is null or empty, so callers must check before reading Photo.
        /// </summary>
        [JsonIgnore]
        public CallCenterProductImage SingleImage => Photos?.FirstOrDefault();
    }
}
