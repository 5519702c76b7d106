/*
 * Carries an order's number and numeric id, bound from the order_number and order_id keys.
 */
using Newtonsoft.Json;

namespace TelviDor.Shared.Models
{
    public class AcceptedFromFoodPoint
    {
        [JsonProperty("order_number")]
        public string OrderNumber { get; set; }
        [JsonProperty("order_id")]
        public int OrderId { get; set; }
    }
}
