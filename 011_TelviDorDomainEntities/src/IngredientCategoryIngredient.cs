/*
 * Link row pairing one ingredient with one ingredient category by their ids.
 */
using System;

namespace TelviDor.Domain.Entities
{
    public class IngredientCategoryIngredient : IEquatable<IngredientCategoryIngredient>
    {
        public int IngredientId { get; set; }
        public Ingredient Ingredient { get; set; }

        public int IngredientCategoryId { get; set; }
        public IngredientCategory IngredientCategory { get; set; }

        /// <summary>
        /// Equal when both ids match: ingredient 5 in category 2 equals any other 5/2 link,
        /// whatever its navigation objects hold. A null argument gives false.
        /// </summary>
        public bool Equals(IngredientCategoryIngredient other)
        {
            return other != null &&
                   IngredientId == other.IngredientId &&
                   IngredientCategoryId == other.IngredientCategoryId;
        }
    }
}
