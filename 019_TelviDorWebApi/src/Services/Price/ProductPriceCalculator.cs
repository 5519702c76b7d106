/*
 * Recomputes cost ("self") prices after ingredient prices change.
 * CalculateAndSetProductSelfPriceToOrderItems runs only when the settings flag allows. It reprices
 * closed order items created on or after a given date whose recipe snapshot uses an affected
 * ingredient, using ingredient prices in force when each item was created. It then resets each
 * affected product's current self price from its live recipe and the latest prices, and saves
 * everything in one SaveChangesAsync. RecalcuateProductSelfPrice prices one product from a given
 * snapshot and saves at once. Every total sums ingredient price times TotalCount, and an
 * ingredient with no price record adds nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Services.Price
{
    public class ProductPriceCalculator : IProductPriceCalculator
    {
        private readonly TelviDorDbContext _dbContext;
        public ProductPriceCalculator(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public async Task CalculateAndSetProductSelfPriceToOrderItems(DateTime incomeDate, IEnumerable<int> relatedIngredeints)
        {
            // Returning here leaves order items and products untouched, because nothing has been
            // queued for saving yet.
            var applicationSettings = await _dbContext.ApplicationSetting.FirstOrDefaultAsync();
            if (!applicationSettings.AutoCalculateProductSelfPrice)
            {
                return;
            }

            // Projecting into OrderItemSelfPrice reads only four columns and tracks no OrderItem
            // entity, so the stubs built below can be attached by Id. Only items whose order's
            // Closed is not DateTime.MinValue and that reference a snapshot are kept.
            var orderItems = await _dbContext.OrderItems.AsNoTracking()
                .Where(x => x.Created >= incomeDate)
                .Where(x => x.Order.Closed != DateTime.MinValue)
                .Where(x => x.RecipeSnapshootId != null).Select(x => new OrderItemSelfPrice()
                {
                    OrderItemId = x.Id,
                    Created = x.Created,
                    ProductId = x.ProductId,
                    RecipeSnapshootId = x.RecipeSnapshootId
                }).ToListAsync();
            foreach (var orderItem in orderItems)
            {
                var add = await CalculateProductSelfPriceByOrderItem(orderItem, relatedIngredeints);
                if (add.Success)
                {
                    // The stub holds only Id and the new price. Marking just SelfPrice as modified
                    // makes the save update that single column for that row, without loading the
                    // item.
                    var orderItemToUpdate = new OrderItem()
                    {
                        Id = orderItem.OrderItemId,
                        SelfPrice = add.Price
                    };
                    _dbContext.Entry(orderItemToUpdate).Property(x => x.SelfPrice).IsModified = true;
                }
            }

            // This runs after the order-item loop but before the save, so item and product changes
            // are committed together.
            await CalculateProductSelfPrice(relatedIngredeints);

            await _dbContext.SaveChangesAsync();
        }

        private async Task CalculateProductSelfPrice(IEnumerable<int> relatedIngredeints)
        {
            // Only recipes containing at least one related ingredient are repriced; other products
            // keep their stored self price.
            var recipes = await _dbContext.Recipes.Include(x => x.RecipeItems)
                .Where(x => x.RecipeItems.Any(f => relatedIngredeints.Any(z => z == f.IngredientId))).ToListAsync();
            foreach (var recipe in recipes)
            {
                decimal selfPrice = 0;
                foreach (var recipeItem in recipe.RecipeItems)
                {
                    // This takes the newest price regardless of date, unlike the per-order-item
                    // path, which caps the date at the item's creation time.
                    var ingredientSelfPrice = await _dbContext.IngredientSelfPrices
                        .Where(x => x.IngredientId == recipeItem.IngredientId)
                        .OrderByDescending(x => x.Date)
                        .FirstOrDefaultAsync();

                    if (ingredientSelfPrice != null)
                    {
                        // For example, prices 2.50 and 4.00 with TotalCount 0.4 and 2 give 1.00 +
                        // 8.00 = 9.00.
                        selfPrice += ingredientSelfPrice.Price * (decimal)recipeItem.TotalCount;
                    }
                }
                var product = await _dbContext.Products.FindAsync(recipe.ProductId);
                product.SelfPrice = selfPrice;
                // Marking the whole entity Modified writes all product columns on save, not only
                // SelfPrice.
                _dbContext.Entry(product).State = EntityState.Modified;
            }
        }

        /// <summary>
        /// Success is false when the snapshot contains none of the related ingredients, letting the
        /// caller skip the item. All ingredients of the snapshot are summed, so the price covers
        /// the whole recipe.
        /// </summary>
        private async Task<(bool Success, decimal Price)> CalculateProductSelfPriceByOrderItem(OrderItemSelfPrice orderItemSelfPrice, IEnumerable<int> relatedIngredeints)
        {
            var recipeItems = await _dbContext.RecipeItemSnapshoots
                .Where(x => x.RecipeSnapshootId == orderItemSelfPrice.RecipeSnapshootId).ToListAsync();
            // The related-ingredient check runs in memory over the snapshot items already loaded.
            if (recipeItems.Any(x => relatedIngredeints.Any(f => f == x.IngredientId)))
            {
                decimal selfPrice = 0;
                foreach (var item in recipeItems)
                {
                    // Date <= Created picks the price in force when the order item was made. An
                    // ingredient with no price on or before that time adds 0, so a sale dated
                    // before the first price record gets a partial or zero total.
                    var ingredientSelfPrice = await _dbContext.IngredientSelfPrices.Where(x => x.IngredientId == item.IngredientId)
                        .Where(x => x.Date <= orderItemSelfPrice.Created)
                        .OrderByDescending(x => x.Date).FirstOrDefaultAsync();

                    if (ingredientSelfPrice != null)
                    {
                        selfPrice += ingredientSelfPrice.Price * (decimal)item.TotalCount;
                    }
                }
                return (true, selfPrice);
            }
            else
            {
                return (false, 0);
            }
        }

        public async Task RecalcuateProductSelfPrice(RecipeSnapshoot recipeSnapshoot)
        {
            // Unlike the batch path, this ignores the auto-calculate setting and the related
            // ingredients, and saves immediately. It reads RecipeItemSnapshoots from the object
            // passed in, so the caller must have loaded them.
            var product = await _dbContext.Products.FindAsync(recipeSnapshoot.ProductId);
            decimal selfPrice = 0;
            foreach (var item in recipeSnapshoot.RecipeItemSnapshoots)
            {
                // Ordering before filtering returns the same newest price as filtering first.
                var ingredientSelfPrice = await _dbContext.IngredientSelfPrices
                    .OrderByDescending(x => x.Date)
                    .Where(x => x.IngredientId == item.IngredientId).FirstOrDefaultAsync();
                if (ingredientSelfPrice != null)
                {
                    selfPrice += ingredientSelfPrice.Price * (decimal)item.TotalCount;
                }
            }

            product.SelfPrice = selfPrice;
            _dbContext.Entry(product).Property(x => x.SelfPrice).IsModified = true;
            await _dbContext.SaveChangesAsync();
        }
    }

    /// <summary>
    /// This is the query projection for order items; the object initializer in the LINQ query uses
    /// the parameterless constructor. RecipeSnapshootId is nullable, but the query keeps only
    /// non-null values.
    /// </summary>
    class OrderItemSelfPrice
    {
        public OrderItemSelfPrice()
        {

        }
        public OrderItemSelfPrice(int orderItemId, int productId, int? recipeSnapshootId, DateTime created)
        {
            OrderItemId = orderItemId;
            ProductId = productId;
            RecipeSnapshootId = recipeSnapshootId;
            Created = created;
        }

        public int OrderItemId { get; set; }
        public int ProductId { get; set; }
        public int? RecipeSnapshootId { get; set; }
        public DateTime Created { get; set; }
    }
}
