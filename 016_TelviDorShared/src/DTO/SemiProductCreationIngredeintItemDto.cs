/*
 * One ingredient line for creating a semi-product, holding the ingredient id, its IngredientDto
 * and a decimal total count.
 */
using System.ComponentModel.DataAnnotations;

namespace TelviDor.Shared.DTO
{
   public class SemiProductCreationIngredeintItemDto
   {
        public int Id { get; set; }

        public decimal TotalCount { get; set; }

        public int IngredientId { get; set; }

        public IngredientDto Ingredient { get; set; }
    }
}
