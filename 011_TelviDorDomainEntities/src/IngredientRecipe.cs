/*
 * Ties one ingredient, by IngredientId, to a collection of IngredientRecipeItem rows.
 */
using TelviDor.Domain.Entities.Common;
using System.Collections.Generic;

namespace TelviDor.Domain.Entities
{
    public class IngredientRecipe : BaseEntity
    {
        public int IngredientId { get; set; }
        public Ingredient Ingredient { get; set; }

        public ICollection<IngredientRecipeItem> IngredientRecipeItems { get; set; }
    }
}
