/*
 * Ingredient record with title, a decimal limit and two integer type codes, each sent under the
 * JSON key in its attribute.
 */
using Newtonsoft.Json;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class IngredientSync : SyncBase
    {
        [JsonProperty("limit")]
        public decimal Limit { get; set; }
        [JsonProperty("title")]
        public string Title { get; set; }
        [JsonProperty("unit_type")]
        public int UnitType { get; set; }

        [JsonProperty("ingredient_type")]
        public int IngredientType { get; set; }
    }
}
