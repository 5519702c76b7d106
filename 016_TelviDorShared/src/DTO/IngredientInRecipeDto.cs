/*
 * Where an ingredient is used: the owning entity and recipe, total and portion yields, write-off
 * method and quantity per packaging.
 */
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.DTO
{
    public class IngredientInRecipeDto
    {
        public int EntityId { get; set; }
        public string EntityName { get; set; }
        public int RecipeId { get; set; }
        public decimal TotalYield { get; set; }
        public decimal PortionYield { get; set; }
        public WriteOffMethod WriteOffMethod { get; set; }
        public decimal QuantityInPackaging { get; set; }
    }
}
