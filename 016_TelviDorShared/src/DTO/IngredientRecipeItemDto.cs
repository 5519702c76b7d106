/*
 * Recipe line giving a count of an ingredient, with an IsDeleted flag.
 */
namespace TelviDor.Shared.DTO
{
    public class IngredientRecipeItemDto
    {
        public int Id { get; set; }
        public decimal Count { get; set; }
        public bool IsDeleted { get; set; }
        public IngredientDto IngredientDto { get; set; }
    }
}
