/*
 * Minimal ingredient view: its unit type, title and ingredient id.
 */
using TelviDor.Domain.Entities;

namespace TelviDor.Shared.DTO
{
    public class IngredientAndSemiProductDto
    {
        public UnitType UnitType { get; set; }
        public string Title { get; set; }
        public int IngredientId { get; set; }
    }
}
