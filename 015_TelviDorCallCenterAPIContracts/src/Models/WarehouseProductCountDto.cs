/*
 * One ready-product stock count for a food point, identified by product id and the food_point_code
 * string held in ActivationKey.
 */
using Newtonsoft.Json;

namespace TelviDor.CallCenterAPI.Contracts.Models
{
    public class WarehouseProductCountDto
    {
        [JsonProperty("product")]
        public int ProductId { get; set; }
        [JsonProperty("food_point_code")]
        public string ActivationKey { get; set; }
        [JsonProperty("count")]
        public double Count { get; set; }
    }
}
