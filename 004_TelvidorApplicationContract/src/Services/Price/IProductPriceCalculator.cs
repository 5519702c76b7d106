/*
 * Declares product self-price work: setting self prices on order items from an income date and
 * related ingredient ids, and recalculating a product's self price from a recipe.
 */
using Telvidor.Application.Contract.Models.Common;
using TelviDor.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services.Price
{
    public interface IProductPriceCalculator
    {
        Task CalculateAndSetProductSelfPriceToOrderItems(DateTime incomeDate, IEnumerable<int> relatedIngredientsIdList);

        Task RecalculateProductSelfPrice(IRecipe recipe);
    }
}
