/*
 * Computes product cost price as the sum, over recipe items, of each ingredient's average price
 * times its quantity divided by the recipe's portion yield. One path back-fills SelfPrice on order
 * items of closed orders created since a given date, when their recipe snapshot uses any of the
 * given ingredients. It writes only that column through key-only entities and saves once at the
 * end. The other path recomputes a live product's SelfPrice from a recipe, saves it, then
 * recalculates combos for that product. Both paths get their prices from
 * GetAverageIngredientPricesAsync, and an ingredient with no average price counts as zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Models.Common;
using Telvidor.Application.Contract.Services.Price;
using Telvidor.Application.Extensions;
using Microsoft.EntityFrameworkCore;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using Microsoft.Extensions.Logging;

namespace Telvidor.Application.Services.Price;

public class ProductPriceCalculator : IProductPriceCalculator
{
    private readonly TelviDorDbContext _dbContext;
    private readonly ILogger<ProductPriceCalculator> _logger;

    private Dictionary<int, decimal> _ingredientSelfPrice = new();

    public ProductPriceCalculator(TelviDorDbContext dbContext, ILogger<ProductPriceCalculator> logger)
    {
        _dbContext = dbContext;
        _logger = logger;
    }

    public async Task CalculateAndSetProductSelfPriceToOrderItems(DateTime incomeDate,
        IEnumerable<int> relatedIngredeints)
    {
        _ingredientSelfPrice.Clear();
        // An order counts as closed when Closed is not DateTime.MinValue, and items without a
        // recipe snapshot are excluded because their cost cannot be derived. The projection reads
        // only what the calculation needs.
        var oiSelfPrices = await _dbContext.OrderItems
            .AsNoTracking()
            .Where(x => x.Created >= incomeDate)
            .Where(x => x.Order.Closed != DateTime.MinValue)
            .Where(x => x.RecipeSnapshootId != null)
            .Where(x => x.RecipeSnapshoot.RecipeItemSnapshoots.Any(recipeitem =>
                relatedIngredeints.Any(z => z == recipeitem.IngredientId)))
            .Select(x => new OrderItemSelfPrice
            {
                OrderItemId = x.Id,
                Created = x.Created,
                ProductId = x.ProductId,
                RecipeSnapshootId = x.RecipeSnapshootId
            }).ToListAsync();

        foreach (var orderItem in oiSelfPrices)
        {
            var selfPriceResult = await CalculateProductSelfPriceByOrderItem(orderItem);
            if (selfPriceResult.success)
            {
                // Marks only SelfPrice as modified on an instance carrying just the Id, so the
                // save writes that column without loading the order item.
                var oi = new OrderItem()
                {
                    Id = orderItem.OrderItemId,
                    SelfPrice = selfPriceResult.selfPrice
                };
                _dbContext.Entry(oi).Property(x => x.SelfPrice).IsModified = true;
            }
        }

        // A single save covers every item; items whose calculation failed keep their existing
        // SelfPrice.
        await _dbContext.SaveChangesAsync();
    }

    private async Task<(bool success, decimal selfPrice)> CalculateProductSelfPriceByOrderItem(
        OrderItemSelfPrice orderItemSelfPrice)
    {
        // получаем рецепт
        var recipe = await _dbContext.RecipeSnapshoots
            .Where(x => x.Id == orderItemSelfPrice.RecipeSnapshootId)
            .Select(x => new
            {
                PortionYield = x.PortionYield,
                Items = x.RecipeItemSnapshoots.Select(item => new
                {
                    item.QuantityInPackaging,
                    item.IngredientId
                })
            })
            .FirstOrDefaultAsync();

        // A zero yield would make the division below throw; a missing snapshot or an empty item
        // list is reported as failure, and the item is then skipped.
        if (recipe == null || !recipe.Items.Any() || recipe.PortionYield == decimal.Zero)
        {
            return (false, decimal.Zero);
        }

        var relatedIngredients = recipe.Items.Select(x => x.IngredientId).Distinct().ToList();

        var avgIngredientPrices = await _dbContext.GetAverageIngredientPricesAsync(relatedIngredients);

        var selfPrice = decimal.Zero;
        // считаем стоимость продукта
        foreach (var recipeItem in recipe.Items)
        {
            // An ingredient with no average price contributes zero rather than failing the whole
            // calculation.
            if (!avgIngredientPrices.TryGetValue(recipeItem.IngredientId, out var ingredientAvgPrice))
            {
                ingredientAvgPrice = decimal.Zero;
            } 
            // Example: average price 200, QuantityInPackaging 0.3 and yield 2 give 200 × 0.15 = 30
            // added to the cost.
            selfPrice += ingredientAvgPrice * (recipeItem.QuantityInPackaging / recipe.PortionYield);
        }

        return (true, selfPrice);
    }
    
    /// <summary>
    /// Recipes that have an IngredientId describe an ingredient rather than a product, so they are
    /// ignored.
    /// </summary>
    public async Task RecalculateProductSelfPrice(IRecipe recipe)
    {
        // исключаем при отсутствии продукта
        if (recipe.IngredientId.HasValue)
        {
            return;
        }

        var product = await _dbContext.Products.FindAsync(recipe.ProductId);
        //если выход порции 0
        if (recipe.PortionYield <= decimal.Zero)
        {
            return;
        }

        var relatedIngredients = recipe.RecipeItems.Select(x => x.IngredientId).Distinct().ToList();

        var avgIngredientPrices = await _dbContext.GetAverageIngredientPricesAsync(relatedIngredients);

        // считаем стоимость продукта
        var selfPrice = decimal.Zero;
        foreach (var recipeItem in recipe.RecipeItems)
        {
            if (!avgIngredientPrices.TryGetValue(recipeItem.IngredientId, out var ingredientAvgPrice))
            {
                ingredientAvgPrice = decimal.Zero;
            }

            selfPrice += ingredientAvgPrice * (recipeItem.QuantityInPackaging / recipe.PortionYield);
        }

        // Comparing at five decimals keeps tiny rounding noise out of the log, but the new value
        // is assigned either way.
        if (Math.Round(product.SelfPrice, 5) != Math.Round(selfPrice, 5))
        {
            _logger.LogInformation("Себестоимость продукта {ProductName} изменилась с {OldPrice} на {NewPrice}",
                product.Title,
                product.SelfPrice, selfPrice);
        }

        product.SelfPrice = selfPrice;

        await _dbContext.SaveChangesAsync();
        
        // Combos are recalculated for this product only after its new price has been saved.
        await _dbContext.RecalculateCombo(new[] { product.Id });
    }
}
