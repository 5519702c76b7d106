using Telvidor.Application.Contract.Models.Common;

namespace Telvidor.Application.Contract.Models
{
    /// <summary>
    /// One recipe line. The constructor parameter quantityCount fills QuantityInPackaging.
    /// </summary>
    public class RecipeItemPresentation : IRecipeItem
    {
        public RecipeItemPresentation(
            int id,
            decimal quantityCount,
            decimal coldPreparationLoss,
            decimal hotpreparationLoss,
            decimal gross,
            decimal net,
            decimal yield,
            int recipeId,
            int ingredientId
            )
        {
            Id = id;
            // The parameter name differs from the property it fills. Callers that pass named
            // arguments must use quantityCount.
            QuantityInPackaging = quantityCount;
            ColdPreparationLoss = coldPreparationLoss;
            HotPreparationLoss = hotpreparationLoss;
            RecipeId = recipeId;
            IngredientId = ingredientId;
            Gross = gross;
            Net = net;
            Yield = yield;
        }

        public int Id
        {
            get;
            set;
        }
        public decimal QuantityInPackaging
        {
            get;
            set;
        }
        public decimal ColdPreparationLoss
        {
            get;
            set;
        }
        public decimal HotPreparationLoss
        {
            get;
            set;
        }
        public int RecipeId
        {
            get;
            set;
        }
        public int IngredientId
        {
            get;
            set;
        }
        public decimal Gross
        {
            get;
            set;
        }
        public decimal Net
        {
            get;
            set;
        }
        public decimal Yield
        {
            get;
            set;
        }
    }
}
