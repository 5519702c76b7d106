/*
 * Declares one ingredient line of a recipe. It links RecipeId and IngredientId and holds packaging
 * quantity, cold and hot preparation losses, and gross, net and yield amounts, all decimal.
 */
using TelviDor.Domain.Entities;

namespace Telvidor.Application.Contract.Models.Common
{
    public interface IRecipeItem
    {
        int Id { get; set; }
        decimal QuantityInPackaging { get; set; }
        decimal ColdPreparationLoss { get; set; }
        decimal HotPreparationLoss { get; set; }
        decimal Gross { get; set; }
        decimal Net { get; set; }
        decimal Yield { get; set; }
        int RecipeId { get; set; }
        int IngredientId { get; set; }
    }
}
