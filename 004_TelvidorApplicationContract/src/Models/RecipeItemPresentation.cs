/*
 * Recipe line implementing IRecipeItem. The constructor sets every field, and public setters allow
 * changes afterwards. Mapper.ToRecipe creates one for each non-deleted item of a recipe DTO.
 */
using Telvidor.Application.Contract.Models.Common;

namespace Telvidor.Application.Contract.Models
{
    /// <summary>
    /// One recipe line.
    /// </summary>
    public class RecipeItemPresentation : IRecipeItem
    {
        /// <summary>
        /// Six of the nine parameters are decimals in a fixed order: quantityInPackaging,
        /// coldPreparationLoss, hotPreparationLoss, gross, net, yield. Misordered arguments compile
        /// silently, and Mapper passes them in exactly this order.
        /// </summary>
        public RecipeItemPresentation(
            int id,
            decimal quantityInPackaging,
            decimal coldPreparationLoss,
            decimal hotPreparationLoss,
            decimal gross,
            decimal net,
            decimal yield,
            int recipeId,
            int ingredientId
            )
        {
            Id = id;
            QuantityInPackaging = quantityInPackaging;
            ColdPreparationLoss = coldPreparationLoss;
            HotPreparationLoss = hotPreparationLoss;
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
        /// <summary>
        /// Gross, Net and Yield are stored as passed, and no relation between them is enforced
        /// here.
        /// </summary>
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
