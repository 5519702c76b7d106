/*
 * Binds a movement whose items carry price and count as decimals, plus optional ingredient and
 * semi-product ids.
 */
using Newtonsoft.Json;

namespace TelviDor.Shared.Models
{
    public class ReadyProductMovementResponse : MovementResponseBase<ReadyProductMovementItem>
    {
    }

    public class ReadyProductMovementItem
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("price")]
        public decimal Price { get; set; }
        [JsonProperty("count")]
        public decimal Count { get; set; }
        /// <summary>
        /// Nullable ids: each is null when its key is absent or null in the JSON.
        /// </summary>
        [JsonProperty("ingredient")]
        public int? IngredientId { get; set; }
        [JsonProperty("semi_product")]
        public int? SemiProduct { get; set; }
    }
}
