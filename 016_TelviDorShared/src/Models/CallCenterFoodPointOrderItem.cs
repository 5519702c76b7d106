/*
 * Binds one order line from snake_case JSON: product id, price, count, line total, VAT percent and
 * a nested product object.
 */
using Newtonsoft.Json;

namespace TelviDor.Shared.Models
{
    public class CallCenterFoodPointOrderItem
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("product_id")]
        public int ProductId { get; set; }

        [JsonProperty("price")]
        public decimal Price { get; set; }

        [JsonProperty("count")]
        public double Count { get; set; }

        [JsonProperty("total")]
        public decimal Total { get; set; }

        /// <summary>
        /// product_obj is read as a nested object that keeps only Id; any other fields in it are
        /// dropped during deserialization.
        /// </summary>
        [JsonProperty("product_obj")]
        public ItemId ProductObj { get; set; }

        [JsonProperty("vat_percent")]
        public decimal VATPercent { get; set; }
    }

    public class ItemId
    {
        public int Id { get; set; }
    }
}
