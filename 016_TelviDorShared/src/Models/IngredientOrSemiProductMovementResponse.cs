/*
 * Binds a movement whose items are counted ingredients or semi-products, reusing the shared
 * movement header and status parsing.
 */
using Newtonsoft.Json;

namespace TelviDor.Shared.Models
{
    public class IngredientOrSemiProductMovementResponse : MovementResponseBase<IngredientOrSemiProductMovementItem>
    {
    }

    public class IngredientOrSemiProductMovementItem
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        /// <summary>
        /// Count is a double here, while ready-product items use decimal counts.
        /// </summary>
        [JsonProperty("count")]
        public double Count { get; set; }
        [JsonProperty("product")]
        public int ProductId { get; set; }
    }
}
