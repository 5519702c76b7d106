/*
 * One recipe line: packaging quantity, losses, gross, net, yield and ingredient.
 */
namespace TelviDor.Shared.DTO
{
    public class RecipeItemDto
    {
        public int Id { get; set; }

        public decimal QuantityInPackaging { get; set; }

        public decimal ColdPreparationLoss { get; set; }

        public decimal HotPreparationLoss { get; set; }

        /// <summary>
        /// Gross, Net and Yield are stored as given; no loss formula is applied here.
        /// </summary>
        public decimal Gross { get; set; }

        public decimal Net { get; set; }

        public decimal Yield { get; set; }

        public int RecipeId { get; set; }

        public IngredientDto Ingredient { get; set; }

        public int IngredientId { get; set; }

        /// <summary>
        /// Lets a deleted line travel in the collection instead of being dropped.
        /// </summary>
        public bool IsDeleted { get; set; }
    }
}
