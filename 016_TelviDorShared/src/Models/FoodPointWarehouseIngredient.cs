/*
 * One ingredient's stock count at a food point; the JSON keys ingredient and food_point fill the
 * id properties.
 */
using Newtonsoft.Json;

namespace TelviDor.Shared.Models
{
    public class FoodPointWarehouseIngredient

    {
        public int Id { get; set; }

        [JsonProperty("ingredient")]

        public int IngredientId { get; set; }

        [JsonProperty("food_point")]

        public int FoodPointId { get; set; }

        public double Count { get; set; }
    }
}
