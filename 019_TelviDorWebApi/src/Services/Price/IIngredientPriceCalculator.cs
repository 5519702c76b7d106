/*
 * Derives ingredient self-prices from an ingredient income.
 */
using TelviDor.Domain.Entities;
using TelviDor.WebApi.Services.Price.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.Price
{
    public interface IIngredientPriceCalculator
    {
        Task<IEnumerable<IngredientSelfPrice>> CreateNewIngredientSelfPrice(IngredientIncome ingredientIncome);

        /// <summary>
        /// Recomputes ingredient self-prices from fromDate onward.
        /// </summary>
        Task UpdateIngredinetsSelfPrices(DateTime fromDate);
    }
}
