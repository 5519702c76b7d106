/*
 * Deducts the ingredients an order uses from warehouse stock and records the deductions, then can
 * put them back later. ConsumeIngredientsAndSemiProducts expands each order item through its
 * product's recipe (found by GetRecipeItemsProducts) and lowers warehouse counts. It saves the
 * per-ingredient totals as one OrderOutCome for the order. RestoreIngredientsAndSemiProducts reads
 * that OrderOutCome back, adds the totals to stock and deletes the record. Both methods save
 * through the shared context and return the warehouses they changed.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Services;
using TelviDor.Infrastructure.Context;
using TelviDor.Infrastructure.Extension;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.Infrastructure.Service
{
    public class ProductConsumptionDataService : IProductConsumptionDataService
    {
        private readonly TelviDorDbContext _dbContext;

        public ProductConsumptionDataService(TelviDorDbContext dbContext) => _dbContext = dbContext;
        public async Task<IEnumerable<Warehouse>> ConsumeIngredientsAndSemiProducts(IEnumerable<OrderItem> orderItems)
        {
            var wareHouses = new HashSet<Warehouse>();
            // Maps each IngredientId to the total amount consumed across all order items, so each
            // ingredient gets one OrderOutComeItem.
            var productIdConsumeCountDict = new Dictionary<int, double>();
            if (!orderItems.Any())
            {
                return Enumerable.Empty<Warehouse>();
            }

            // If no recipe exists at all, nothing is deducted and no OrderOutCome is saved.
            if (!await HasAnyRecipe())
            {
                return Enumerable.Empty<Warehouse>();
            }

            var outCome = new OrderOutCome()
            {
                Created = System.DateTime.Now,
                OrderId = orderItems.FirstOrDefault(x => x.OrderId != 0).OrderId,
                OrderOutComeItems = new List<OrderOutComeItem>()
            };

            foreach (var item in orderItems)
            {
                if (item.Count <= 0)
                {
                    continue;
                }

                var recipeItemsProducts = await GetRecipeItemsProducts(item.ProductId);
                if (!recipeItemsProducts.Any())
                {
                    continue;
                }

                foreach (var recipeItem in recipeItemsProducts)
                {
                    // Called with true here and with false during restore.
                    var warehouse = await _dbContext.FindOrCreateWarehouse(recipeItem.IngredientId, true);

                    // Keeps the returned set to one entry per warehouse, using the
                    // Id-or-IngredientId comparison in AreWarehousesSame.
                    if (!wareHouses.Any(x => AreWarehousesSame(x, warehouse)))
                    {
                        wareHouses.Add(warehouse);
                    }

                    warehouse.Count -= (decimal)(item.Count * recipeItem.TotalCount);

                    var key = recipeItem.IngredientId;
                    if (!productIdConsumeCountDict.ContainsKey(key))
                    {
                        productIdConsumeCountDict.Add(key, 0);
                    }
                    productIdConsumeCountDict[key] += item.Count * recipeItem.TotalCount;
                }
            }

            foreach (var keyValuePair in productIdConsumeCountDict)
            {
                outCome.OrderOutComeItems.Add(new OrderOutComeItem()
                {
                    IngredientId = keyValuePair.Key,
                    TotalConsumeCount = keyValuePair.Value
                });
            }

            // The OrderOutCome is saved even when every item was skipped and it holds no items.
            _dbContext.OrderOutComes.Add(outCome);
            await _dbContext.SaveChangesAsync();

            return wareHouses;
        }

        public async Task<IEnumerable<Warehouse>> RestoreIngredientsAndSemiProducts(int orderId)
        {
            var existedOrderOutcome = await _dbContext.OrderOutComes
                .Include(x => x.OrderOutComeItems)
                .FirstOrDefaultAsync(x => x.OrderId == orderId);
            if (existedOrderOutcome is null)
            {
                return Enumerable.Empty<Warehouse>();
            }

            var wareHouses = new HashSet<Warehouse>();

            foreach (var item in existedOrderOutcome.OrderOutComeItems)
            {
                var warehouse = await _dbContext.FindOrCreateWarehouse(item.IngredientId, false);
                // Each stored total is rounded to two decimals before being added back, e.g.
                // 1.2345 becomes 1.23.
                warehouse.Count += (decimal)System.Math.Round(item.TotalConsumeCount, 2);
                wareHouses.Add(warehouse);
            }

            // Deleting the OrderOutCome makes a second restore for the same order find nothing and
            // return empty.
            _dbContext.OrderOutComes.Remove(existedOrderOutcome);
            await _dbContext.SaveChangesAsync();
            return wareHouses;
        }

        public async Task<IEnumerable<RecipeItem>> GetRecipeItemsProducts(int productId)
        {
            // When several recipes match the product, only the first one's items are used.
            if (await _dbContext.Recipes.AnyAsync(x => x.ProductId == productId))
            {
                var productRecipe = await _dbContext.Recipes
                    .Include(x => x.RecipeItems)
                    .FirstOrDefaultAsync(x => x.ProductId == productId);

                return productRecipe.RecipeItems;
            }
            return Enumerable.Empty<RecipeItem>();
        }

        private async Task<bool> HasAnyRecipe() => await _dbContext.Recipes.AnyAsync();

        private bool AreWarehousesSame(Warehouse x, Warehouse y)
        {
            // Unsaved warehouses have Id 0, so two of them are compared by IngredientId instead.
            // If either Id is set, the Ids must match.
            if (x.Id != 0 || y.Id != 0)
            {
                return x.Id == y.Id;
            }
            return x.IngredientId == y.IngredientId;
        }
    }    
}
