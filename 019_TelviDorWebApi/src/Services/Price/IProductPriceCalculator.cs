/*
 * Calculates product self-prices for order items and recipe snapshots.
 */
using TelviDor.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.Price
{
    public interface IProductPriceCalculator
    {
        /// <summary>
        /// Scoped by an income date and the ids of related recipe items.
        /// </summary>
        Task CalculateAndSetProductSelfPriceToOrderItems(DateTime incomeDate, IEnumerable<int> relatedRecipeItems);

        Task RecalcuateProductSelfPrice(RecipeSnapshoot recipeSnapshoot);
    }
}
