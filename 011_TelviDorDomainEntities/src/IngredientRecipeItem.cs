/*
 * One ingredient line of an ingredient recipe: a decimal Count of one Ingredient, linked back to
 * its IngredientRecipe by id.
 */
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    public class IngredientRecipeItem : BaseEntity
    {
        public decimal Count { get; set; }

        public int IngredientId { get; set; }

        public Ingredient Ingredient { get; set; }

        public int IngredientRecipeId { get; set; }

        public IngredientRecipe IngredientRecipe { get; set; }
    }
}
