/*
 * Declares self-price calculations. It creates IngredientSelfPrice entities from an ingredient
 * income, and updates ingredient and semi-product self prices from a date for one warehouse and a
 * set of ingredient ids. It also updates average self prices along with related recipes, and
 * computes a semi-product average self price from a recipe.
 */
using Telvidor.Application.Contract.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services.Price
{
    public interface IIngredientPriceCalculator
    {
        Task<IEnumerable<TelviDor.Domain.Entities.IngredientSelfPrice>> CreateNewIngredientSelfPrice(IngredientIncome ingredientIncome);

        Task UpdateIngredientsSelfPrices(
            System.DateTime fromDate,
            int warehouseId,
            IEnumerable<int> ingredientsIdList);


        Task UpdateIngredientsAverageSelfPriceAndRelatedRecipes(IEnumerable<int> ingredientsIdList);

        Task CalculateSemiProductAverageSelfPriceWhenRecipeCreatedOrUpdated(Telvidor.Application.Contract.Models.Common.IRecipe recipe);

        /// <summary>
        /// Takes the same date, warehouse and ingredient-id arguments as
        /// UpdateIngredientsSelfPrices.
        /// </summary>
        Task UpdateSemiProductSelfPrices(
                   System.DateTime fromDate,
                   int warehouseId,
                   IEnumerable<int> ingredientsIdList);
    }

}
