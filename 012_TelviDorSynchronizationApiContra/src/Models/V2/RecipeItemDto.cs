/*
 * Holds one line of a recipe, linked by RecipeId, with packaging quantity, cold and hot loss,
 * gross, net and yield as independent decimals. Nothing here derives Net or Yield from the others.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class RecipeItemDto
    {
        public int Id { get; set; }
        public int RecipeId { get; set; }
        public int IngredientId { get; set; }
        public decimal QuantityInPackaging { get; set; }
        public decimal ColdPreparationLoss { get; set; }
        public decimal HotPreparationLoss { get; set; }
        public decimal Gross { get; set; }
        public decimal Net { get; set; }
        public decimal Yield { get; set; }
    }
}
