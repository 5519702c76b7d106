/*
 * Describes one ingredient movement line: quantity, price, ingredient ids and titles, and packing.
 */
using Newtonsoft.Json;

namespace TelviDor.Shared.DTO
{
    public class WebMovementItemDto
    {
        public int Id { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
        public int IngredientId { get; set; }
        public int IngredientArticulId { get; set; }
        public string IngredientTitle { get; set; }
        public string UnitTypeTitle { get; set; }
        public IngredientPackingItem IngredientPacking { get; set; }
        
        /// <summary>
        /// JsonIgnore keeps this id out of Json.NET serialization and deserialization, so only the
        /// nested IngredientPacking object is exchanged.
        /// </summary>
        [JsonIgnore]
        public int? IngredientPackingId { get; set; }
    }
}
