/*
 * Computes how much of each ingredient, per warehouse, is consumed by selling products: for a
 * product-to-quantity map, a single product, an order, or a worker personal order. Each public
 * method clears the shared accumulator, builds a list of sold items with their counts and
 * warehouses, and passes it to FillConsumptionDict. That method looks up each product's recipe or,
 * for combos without their own recipe, the recipes of their components. HandleIngredientOutcome
 * then walks nested sub-recipes and adds quantities into the accumulator keyed by ingredient and
 * warehouse. Results are lazy projections over that field, so they must be enumerated before the
 * next call on the same instance.
 */
#nullable enable
namespace Telvidor.Application.Services
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Text.Json;
    using System.Threading.Tasks;
    using Microsoft.EntityFrameworkCore;
    using Telvidor.Application.Contract.Models;
    using Telvidor.Application.Contract.Services;
    using TelviDor.Infrastructure.Context;
    using TelviDor.Domain.Enumerations;
    using Mapster;
    using System.Text.Json.Serialization;
    using Telvidor.Application.Extensions;

    public class IngredientConsumptionService : IIngredientConsumptionService
    {
        private readonly TelviDorDbContext _dbContext;

        /// <summary>
        /// Accumulator shared by all methods, holding one total and one self price per ingredient
        /// and warehouse pair; it is cleared at the start of every public method.
        /// </summary>
        private Dictionary<IngredientWarehouseKey, Consume> _productIdConsumeCountDict = new Dictionary<IngredientWarehouseKey, Consume>();

        public IngredientConsumptionService(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public async Task<IEnumerable<IngredientConsumption>> GenerateConsumptionByProductId(Dictionary<int, decimal> productIdAndQuantity)
        {
            _productIdConsumeCountDict.Clear();

            // Products without a WarehouseId are filtered out by the query below, so they
            // contribute no consumption at all.
            var productIdList = productIdAndQuantity.Select(t => t.Key);

            var salesItems = await _dbContext.Products.Where(t => productIdList.Contains(t.Id)).Where(t => t.WarehouseId.HasValue).Select(x => new ConsumeIngredientItem()
            {
                ProductId = x.Id,
                IsCombo = x.IsCombo,
                WarehouseId = x.WarehouseId.Value
            }).AsNoTracking().ToListAsync();

            foreach (var item in salesItems)
            {
                // Every returned product id came from the map's keys, so this lookup cannot miss;
                // each product appears once because dictionary keys are unique.
                item.Count = productIdAndQuantity[item.ProductId];
            }

            await FillConsumptionDict(salesItems);

            return _productIdConsumeCountDict.Select(kv => new IngredientConsumption(kv.Key.IngredientId, kv.Key.WarehouseId, kv.Value.TotalConsumeCount, kv.Value.IngredientSelfPrice));
        }

        public async Task<IEnumerable<IngredientConsumption>> GenerateConsumptionByProductId(int productId, decimal quantity)
        {
            _productIdConsumeCountDict.Clear();

            var salesItem = await _dbContext.Products.Where(t => t.Id == productId).Where(t => t.WarehouseId.HasValue).Select(x => new ConsumeIngredientItem()
            {
                ProductId = x.Id,
                Count = quantity,
                IsCombo = x.IsCombo,
                WarehouseId = x.WarehouseId.Value
            }).AsNoTracking().FirstOrDefaultAsync();


            // If no product matches, nothing is passed on.
            await FillConsumptionDict(salesItem == null ? Enumerable.Empty<ConsumeIngredientItem>() : new[] { salesItem });

            return _productIdConsumeCountDict.Select(kv => new IngredientConsumption(kv.Key.IngredientId, kv.Key.WarehouseId, kv.Value.TotalConsumeCount, kv.Value.IngredientSelfPrice));
        }

        public async Task<IEnumerable<IngredientConsumption>> GenerateConsumptionByOrderId(int orderId)
        {
            _productIdConsumeCountDict.Clear();

            // Combines current order items with removed items flagged ShouldWriteOffStock, then
            // groups by product so counts merge, e.g. 2 ordered plus 1 removed with write-off
            // gives Count 3.
            var items = await _dbContext.OrderItems.Where(x => x.OrderId == orderId)
                .Where(x => x.Product.WarehouseId.HasValue)
                .Select(x => new
                {
                    x.Product.Id,
                    x.Product.IsCombo,
                    WarehouseId = x.Product.WarehouseId.Value,
                    x.Count
                })
                .Concat(_dbContext.RemovedOrderItems.Where(x => x.OrderId == orderId)
                    .Where(x => x.Product.WarehouseId.HasValue)
                    .Where(x => x.ShouldWriteOffStock)
                    .Select(x => new
                    {
                        x.Product.Id,
                        x.Product.IsCombo,
                        WarehouseId = x.Product.WarehouseId.Value,
                        x.Count
                    }))
                .GroupBy(x => new
                {
                    x.Id,
                    x.IsCombo,
                    x.WarehouseId
                })
                .Select(x => new ConsumeIngredientItem()
                {
                    ProductId = x.Key.Id,
                    Count = x.Sum(f => f.Count),
                    IsCombo = x.Key.IsCombo,
                    WarehouseId = x.Key.WarehouseId
                })
                .AsNoTracking()
                .ToListAsync();

            // Skips all per-item recipe queries when nothing was ordered or no recipe exists
            // anywhere in the database.
            if (!items.Any() || !(await HasAnyRecipe()))
            {
                return Enumerable.Empty<IngredientConsumption>();
            }

            await FillConsumptionDict(items);

            return _productIdConsumeCountDict.Select(kv => new IngredientConsumption(kv.Key.IngredientId, kv.Key.WarehouseId, kv.Value.TotalConsumeCount, kv.Value.IngredientSelfPrice));
        }

        public async Task<IEnumerable<IngredientConsumption>> GenerateConsumptionByWorkerPersonalOrderId(int workerPersonalOrderId)
        {
            _productIdConsumeCountDict.Clear();

            // Same grouping and summing as for orders, but only over the worker personal order's
            // own items, with no removed-item source.
            var items = await _dbContext.WorkerPersonalOrderItems
                .Include(x => x.Product)
                .Where(x => x.WorkerPersonalOrderId == workerPersonalOrderId)
                .Where(x => x.Product.WarehouseId.HasValue)
                .GroupBy(x => new { x.Product.Id, x.Product.IsCombo, x.Product.WarehouseId })
                .Select(x => new ConsumeIngredientItem()
                {
                    ProductId = x.Key.Id,
                    Count = x.Sum(f => f.Count),
                    IsCombo = x.Key.IsCombo,
                    WarehouseId = x.Key.WarehouseId.Value
                })
                .AsNoTracking()
                .ToListAsync();

            // Same early exit as for orders: no items or no recipes means an empty result.
            if (!items.Any() || !(await HasAnyRecipe()))
            {
                return Enumerable.Empty<IngredientConsumption>();
            }

            await FillConsumptionDict(items);

            return _productIdConsumeCountDict.Select(kv => new IngredientConsumption(kv.Key.IngredientId, kv.Key.WarehouseId, kv.Value.TotalConsumeCount, kv.Value.IngredientSelfPrice));
        }

        private async Task FillConsumptionDict(IEnumerable<ConsumeIngredientItem> consumeIngredientItems)
        {
            foreach (var item in consumeIngredientItems)
            {
                var recipe = await GetEntityRecipe(productId: item.ProductId);
                // A combo is expanded into its components only when it has no recipe items of its
                // own; a combo with its own recipe is consumed like an ordinary product.
                if (item.IsCombo && !recipe.RecipeItems.Any())
                {
                    // For each component, loads its recipe items and portion yield, using 0 when
                    // it has no recipe, so HandleIngredientOutcome skips it. The warehouse comes
                    // from the row's Product navigation.
                    var comboItems = await _dbContext.ProductComboItems.Where(x => x.ProductId == item.ProductId).Where(x => x.Product.WarehouseId.HasValue).Select(x => new
                    {
                        x.ComboItemId,
                        x.Count,
                        RecipeItems = _dbContext.RecipeItems.Where(t => t.Recipe.ProductId == x.ComboItemId).Select(item => new ConsumeRecipeItem(item.IngredientId, item.QuantityInPackaging, item.ColdPreparationLoss, item.HotPreparationLoss, item.Ingredient.Recipe != null && item.Ingredient.Recipe.WriteOffMethod == WriteOffMethod.Ingredient && item.Ingredient.IngredientType != IngredientType.InformationalUseOnly)).ToList(),
                        RecipePortionYield = _dbContext.Recipes.Where(t => t.ProductId == x.ComboItemId).Any() ? _dbContext.Recipes.Where(t => t.ProductId == x.ComboItemId).Select(t => t.PortionYield).First() : 0,
                        WarehouseId = x.Product.WarehouseId.Value
                    }).AsNoTracking().ToListAsync();

                    foreach (var comboItem in comboItems)
                    {
                        // Component quantity scales with combo quantity, e.g. 2 combos each
                        // containing 3 of a component pass a count of 6.
                        await HandleIngredientOutcome(comboItem.RecipeItems, comboItem.WarehouseId, item.Count * comboItem.Count, comboItem.RecipePortionYield);
                    }
                    continue;
                }
                // A product with no recipe gets yield 0 from GetEntityRecipe and therefore adds
                // nothing here.
                await HandleIngredientOutcome(recipe.RecipeItems, item.WarehouseId, item.Count, recipe.PortionYield);
            }
        }

        /// <summary>
        /// Used only as a cheap pre-check by the order-based methods.
        /// </summary>
        private Task<bool> HasAnyRecipe()
        {
            return _dbContext.Recipes.AnyAsync();
        }

        /// <summary>
        /// Adds count times quantity divided by yield for each recipe item, e.g. count 3, quantity
        /// 2, yield 4 adds 1.5. Items flagged WriteoffByOwnRecipe recurse into their own recipe
        /// instead of being recorded.
        /// </summary>
        private async Task HandleIngredientOutcome(IEnumerable<ConsumeRecipeItem> recipeItems, int warehouseId, decimal count, decimal portionYield)
        {
            // Guards the divisions below and ends processing for missing recipes, which carry
            // yield 0.
            if (portionYield <= decimal.Zero) { return; }

            foreach (var recipeItem in recipeItems)
            {
                if (recipeItem.WriteoffByOwnRecipe)
                {
                    // Continuing the example, a sub-recipe with yield 2 and an item quantity of 1
                    // receives count 1.5 and adds 0.75.
                    var recipe = await GetEntityRecipe(ingredientId: recipeItem.IngredientId);
                    // The parent's portion yield is divided out here, and the sub-recipe's own
                    // yield is applied in the recursive call.
                    await HandleIngredientOutcome(recipe.RecipeItems, warehouseId, count * recipeItem.Quantity / portionYield, recipe.PortionYield);
                }
                else
                {
                    var consumedQuantity = recipeItem.Quantity / portionYield;

                    var key = new IngredientWarehouseKey(recipeItem.IngredientId, warehouseId);
                    // The self price is fetched only when a key is first created, so later
                    // additions reuse it without another query.
                    if (!_productIdConsumeCountDict.ContainsKey(key))
                    {
                        _productIdConsumeCountDict.Add(key, new Consume());
                        _productIdConsumeCountDict[key].IngredientSelfPrice = await _dbContext.GetCurrentIngredientSelfPriceAmount(recipeItem.IngredientId, warehouseId);
                    }
                    // Totals accumulate across all products, combo components and nested recipes
                    // sharing the same ingredient and warehouse.
                    _productIdConsumeCountDict[key].TotalConsumeCount += count * consumedQuantity;
                }
            }
        }

        /// <summary>
        /// Callers pass exactly one of the two ids. When no recipe matches, a recipe with yield 0
        /// and no items is returned instead of null. That makes FillConsumptionDict expand combos
        /// and lets HandleIngredientOutcome skip the item.
        /// </summary>
        private async Task<ConsumeRecipe> GetEntityRecipe(int? productId = null, int? ingredientId = null)
        {
            // WriteoffByOwnRecipe is true only when the ingredient has its own recipe with the
            // Ingredient write-off method and is not marked informational-use-only.
            var recipe = await _dbContext.Recipes.WhereIf(productId.HasValue, x => x.ProductId == productId).WhereIf(ingredientId.HasValue, x => x.IngredientId == ingredientId).Select(x => new ConsumeRecipe(x.PortionYield, x.RecipeItems.Select(item => new ConsumeRecipeItem(item.IngredientId, item.QuantityInPackaging, item.ColdPreparationLoss, item.HotPreparationLoss, item.Ingredient.Recipe != null && item.Ingredient.Recipe.WriteOffMethod == WriteOffMethod.Ingredient && item.Ingredient.IngredientType != IngredientType.InformationalUseOnly)))).FirstOrDefaultAsync();
            return recipe ?? new ConsumeRecipe(0, Enumerable.Empty<ConsumeRecipeItem>());
        }
    }
}
