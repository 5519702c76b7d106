/*
 * Input shapes for creating semi-products: a container quantity and ingredient, plus items with
 * total and recipe counts. Both levels carry an ArticulId alongside the ingredient id.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class SemiProductCreationDto
    {
        public int Id { get; set; }

        /// <summary>
        /// Stored as supplied; item counts are not recalculated from it here.
        /// </summary>
        public decimal ContainerQuantity { get; set; }

        public int IngredientId { get; set; }

        public IngredientDto Ingredient { get; set; }

        public ICollection<SemiProductCreationItemDto> SemiProductCreationItems { get; set; }

        public int ArticulId { get; set; }
    }

    public class SemiProductCreationItemDto
    {
        public int Id { get; set; }

        /// <summary>
        /// TotalCount and RecipeCount are independent stored values.
        /// </summary>
        public decimal TotalCount { get; set; }

        public decimal RecipeCount { get; set; }

        public int IngredientId { get; set; }

        public IngredientDto Ingredient { get; set; }

        public int ArticulId { get; set; }
    }
}
