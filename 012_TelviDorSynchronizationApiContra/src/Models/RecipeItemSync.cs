/*
 * One ingredient line of a recipe, with consumed, lost and total counts as doubles and a unit type
 * for the loss, linked to recipe and ingredient.
 */
using Newtonsoft.Json;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class RecipeItemSync : SyncBase
    {
        [JsonProperty("consume_count")]
        public double ConsumeCount { get; set; }
        [JsonProperty("loss_count")]
        public double LossCount { get; set; }
        [JsonProperty("loss_unit_type")]
        public int LossUnitType { get; set; }
        /// <summary>
        /// Stored as set; nothing here derives it from consume and loss.
        /// </summary>
        [JsonProperty("total_count")]
        public double TotalCount { get; set; }
        [JsonProperty("recipe")]
        public int RecipeId { get; set; }
        [JsonProperty("ingredient")]
        public int IngredientId { get; set; }
    }
}
