/*
 * One product's stock count at a food point, with its category; Id and Count bind by their own
 * names.
 */
using Newtonsoft.Json;

namespace TelviDor.Shared.Models
{
    public class FoodPointWarehouseProduct

    {
        public int Id { get; set; }

        [JsonProperty("product")]

        public int ProductId { get; set; }

        [JsonProperty("food_point")]

        public int FoodPointId { get; set; }


        public double Count { get; set; }

        [JsonProperty("category")]

        public int CategoryId { get; set; }
    }
}
