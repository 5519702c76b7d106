using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Models.Common;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using Dapper;
using Microsoft.EntityFrameworkCore;
using Npgsql.EntityFrameworkCore.PostgreSQL.Scaffolding.Internal;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Telvidor.Application.Extensions
{
    public static partial class DbContextExtensions
    {
        // The register types the server drives: those with an IVCRProvider (019, VCRFactory).
        public static VCRType[] ConfiguredTypes = { VCRType.Cube, VCRType.Evnovik, VCRType.Smartone, VCRType.EPOS, VCRType.YesPos };

        /// <summary>
        /// Loads all referenced products in one query, then maps each item in input order, so the
        /// result has one entry per order item.
        /// </summary>
        public static async Task<IEnumerable<IAmOrderItem>> EnsureFromOrderItems(this IEnumerable<OrderItem> orderItems, TelviDorDbContext dbContext)
        {
            var result = new List<IAmOrderItem>();

            var productsIdList = orderItems.Select(t => t.ProductId).ToArray();
            // ToDictionaryAsync keys on the product id, which is unique, so repeated ProductId
            // values in the input only repeat the Contains list.
            var products = (await dbContext.Products.Where(t => productsIdList.Contains(t.Id)).ToDictionaryAsync(t => t.Id, t => new { t.Id, t.Title, t.PrintProductPropertyItem }));
            foreach (var orderItem in orderItems)
            {
                // Throws KeyNotFoundException if an item references a product id that the query
                // did not return.
                var product = products[orderItem.ProductId];

                var orderItemRepresent = orderItem.FromOrderItem(product.Title, product.PrintProductPropertyItem);

                result.Add(orderItemRepresent);
            }

            return result;
        }

        /// <summary>
        /// Dispatches on the runtime type. Only OrderItem and RemovedOrderItem are mapped, and any
        /// other OrderItemBase subtype throws ArgumentException.
        /// </summary>
        public static IAmOrderItem FromOrderItem(this OrderItemBase item, string product, PrintProductPropertyItem printProductPropertyItem, string comment = null)
        {
            switch (item)
            {
                case OrderItem e:
                    return e.FromOrderItem(product, printProductPropertyItem, comment);
                case RemovedOrderItem r:
                    return r.FromRemovedOrderItem(product, printProductPropertyItem, comment);
                default:
                    throw new ArgumentException("Unable find orderItembase child");
            }
        }
        /// <summary>
        /// Like EnsureFromOrderItems, but also attaches the comment from the matching DTO, and a
        /// missing product is reported with the product id.
        /// </summary>
        public static async Task<IEnumerable<IAmOrderItem>> ToIAmOrderItems(this TelviDorDbContext dbContext, IEnumerable<OrderItem> orderItems, IEnumerable<OrderitemDto> orderitemDtos)
        {
            var items = new List<IAmOrderItem>();

            var productsIdList = orderItems.Select(f => f.ProductId).Distinct();
            var products = await dbContext.Products.Where(p => productsIdList.Contains(p.Id)).ToDictionaryAsync(f => f.Id, f => new { f.Title, f.PrintProductPropertyItem });
            foreach (var item in orderItems)
            {
                if (!products.ContainsKey(item.ProductId))
                    throw new KeyNotFoundException($"Не удалось найти product id {item.ProductId} при попытки смапить данные ToIAmOrderItem");

                var product = products[item.ProductId];
                // The DTO is matched on product, guest and take-away flag, not on item id. When
                // several items share these keys, they all get the comment of the first matching
                // DTO. With no match, the comment is null.
                var comment = orderitemDtos.FirstOrDefault(f => f.ProductId == item.ProductId && f.GuestIdentity == item.GuestIdentity && f.IsTakeAway == item.IsTakeAway)?.Comment;
                IAmOrderItem itemRepresent = item.FromOrderItem(product.Title, product.PrintProductPropertyItem, comment);
                items.Add(itemRepresent);
            }

            return items;
        }
        

        /// <summary>
        /// Active items have no removal state, so RemovedOrderItemState.None is passed, and Created
        /// is used as the timestamp.
        /// </summary>
        public static IAmOrderItem FromOrderItem(this OrderItem item, string product, PrintProductPropertyItem printProductPropertyItem, string comment = null)
        {
            return new Contract.Models.Common.OrderItemCustomRepresenter(
                    item.Count,
                    item.Price,
                    item.ProductId,
                    item.Total,
                    item.IsTakeAway,
                    product,
                    comment,
                    printProductPropertyItem,
                    item.Created,
                    item.GroupNumber,
                    item.OrderId,
                    item.WorkerId,
                    item.OrderItemState,
                    RemovedOrderItemState.None,
                    item.Id,
                    item.GuestIdentity);
        }

        /// <summary>
        /// For removed items, the removal date is passed in the slot that OrderItem.Created fills
        /// for active items, so Created on the result means the removal time.
        /// </summary>
        public static IAmOrderItem FromRemovedOrderItem(this RemovedOrderItem item, string product, PrintProductPropertyItem printProductPropertyItem, string comment = null)
        {
            return new Contract.Models.Common.OrderItemCustomRepresenter(
                    item.Count,
                    item.Price,
                    item.ProductId,
                    item.Total,
                    item.IsTakeAway,
                    product,
                    comment,
                    printProductPropertyItem,
                    item.RemovedDate,
                    item.GroupNumber,
                    item.OrderId,
                    item.WorkerId,
                    item.OrderItemState,
                    item.RemovedState,
                    item.Id,
                    item.GuestIdentity);
        }

        /// <summary>
        /// Данная функция может замаппить любой тип json объекта реализующего Common Orderitem которая будет сериализована по данному формату.
        /// </summary>
        public static async ValueTask<IEnumerable<OrderedProductItemDto>> ToKitchenPositions(this TelviDorDbContext dbContext, IEnumerable<IAmOrderItem> orderItem)
        {
            // Returns empty before querying, so a null or empty input never reaches the database.
            if (orderItem == null || !orderItem.Any())
                return Enumerable.Empty<OrderedProductItemDto>();

            var productsIdList = orderItem.Select(f => f.ProductId).ToArray();
            var products = (await dbContext.Products.Where(f => productsIdList.Contains(f.Id)).ToDictionaryAsync(f => f.Id, f => new
            {
                f.Title
                                                                                                                
            }));

            var result = new List<OrderedProductItemDto>();
            foreach (var item in orderItem)
            {
                // Throws KeyNotFoundException when an item's product is not found.
                var product = products[item.ProductId];
                result.Add(new OrderedProductItemDto
                {
                    Count = item.Count,
                    GroupNumber = item.GroupNumber,
                    Created = item.Created,
                    OrderId = item.OrderId,
                    OrderItemId = item.OrderItemId,
                    ProductId = item.ProductId,
                    ProductTitle = product.Title,
                    State = item.OrderItemState,
                    Comment = item.Comment,
                    RemovedState = item.RemovedState
                });
            }

            return result;
        }

        public static async Task<int?> GetActiveRecipeSnapshootId(this TelviDorDbContext dbContext, int productId)
        {
            // A snapshot with ToDate null counts as the active one. Returns null when the product
            // has none, and the first match in unspecified order when there are several.
            return (await dbContext.RecipeSnapshoots.Where(x => x.ToDate == null).FirstOrDefaultAsync(x => x.ProductId == productId))?.Id;
        }

        public static async Task SetOrderItemsSelfPriceAndRecipeSnapshotId(this TelviDorDbContext dbContext, IEnumerable<OrderItem> orderItems)
        {
            await dbContext.FillNewSelfPrice(orderItems);
        }

        public static async Task<WorkerShift> GetWorkerActiveShift(this TelviDorDbContext dbContext, int? workerId)
        {
            // An open shift is marked by Closed equal to DateTime.MinValue. The highest Id wins if
            // a worker has several. A null workerId returns null without a query.
            return workerId.HasValue
                ? await dbContext.WorkerShifts
                    .AsNoTracking()
                    .OrderByDescending(x => x.Id)
                    .FirstOrDefaultAsync(x => x.Closed == DateTime.MinValue && x.WorkerId == workerId)
                : null as WorkerShift;
        }

        public static async Task<WorkerShift> GetLastOrActiveShift(this TelviDorDbContext dbContext)
        {
            // Prefers the newest open shift of any worker, and falls back to the newest shift
            // overall. Returns null only when there are no shifts.
            var item = await dbContext.WorkerShifts
                             .AsNoTracking()
                             .OrderByDescending(x => x.Id)
                             .FirstOrDefaultAsync(x => x.Closed == DateTime.MinValue)
                       ?? await dbContext.WorkerShifts
                             .AsNoTracking()
                             .OrderByDescending(x => x.Id)
                             .FirstOrDefaultAsync();

            return item;
        }

        /// <summary>
        /// Finds the latest price dated at or before the given date, inclusive, for that ingredient
        /// and warehouse. Returns null if none exists.
        /// </summary>
        public static Task<IngredientSelfPrice> GetPreviousIngredientSelfPriceByDate(this TelviDorDbContext dbContext, DateTime date, int ingredientId, int warehouseId)
        {
            return dbContext.IngredientSelfPrices
                .Where(x => x.Date <= date)
                .Where(x => x.IngredientId == ingredientId && x.WarehouseId == warehouseId)
                .AsNoTracking()
                .OrderByDescending(x => x.Date)
                .FirstOrDefaultAsync();
        }

        public static Task<IngredientSelfPrice> GetCurrentIngredientSelfPrice(this TelviDorDbContext dbContext, int ingredientId, int warehouseId)
        {
            // This query is tracked, unlike the one above, so changes to the returned entity are
            // saved by SaveChanges.
            return dbContext.IngredientSelfPrices
                .Where(x => x.IngredientId == ingredientId && x.WarehouseId == warehouseId)
                .OrderByDescending(x => x.Date)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Returns 0 when there is no price row, which cannot be told apart from a real price of
        /// zero.
        /// </summary>
        public static async Task<decimal> GetCurrentIngredientSelfPriceAmount(this TelviDorDbContext dbContext, int ingredientId, int warehouseId)
        {
            return await dbContext.IngredientSelfPrices
                .Where(x => x.IngredientId == ingredientId && x.WarehouseId == warehouseId)
                .OrderByDescending(x => x.Date)
                .Select(x => x.Price)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Получить среднюю цену ингредиентов batch (1 запрос вместо N — для рецептов и т.п.).
        /// </summary>
        public static async Task<Dictionary<int, decimal>> GetAverageIngredientPricesAsync(this TelviDorDbContext dbContext, IEnumerable<int> ingredientIds)
        {
            var connection = dbContext.Database.GetDbConnection();
            var idList = ingredientIds.ToList();
            // Averages, per ingredient, the latest self price of each warehouse, skipping deleted
            // ingredients and warehouses. Example: warehouse A latest 10, warehouse B latest 14,
            // ingredient average 12.
            var rows = await connection.QueryAsync<(int IngredientId, decimal AvgPrice)>(@"
SELECT t.""IngredientId"", AVG(t.""Price"") AS ""AvgPrice""
FROM (
    SELECT DISTINCT ON (isp.""IngredientId"", isp.""WarehouseId"")
           isp.""IngredientId"", isp.""WarehouseId"", isp.""Price""
    FROM ""IngredientSelfPrices"" isp
    INNER JOIN ""Ingredients"" i ON i.""Id"" = isp.""IngredientId""
    INNER JOIN ""Warehouses"" w ON w.""Id"" = isp.""WarehouseId""
    WHERE isp.""IngredientId"" = ANY(@ingredientIds)
      AND i.""IsDeleted"" = FALSE
      AND w.""IsDeleted"" = FALSE
    ORDER BY isp.""IngredientId"", isp.""WarehouseId"", isp.""Date"" DESC
) t
GROUP BY t.""IngredientId"";", new { ingredientIds = idList });
            // An ingredient with no price row in any live warehouse is absent from the result, so
            // callers must use TryGetValue rather than the indexer.
            return rows.ToDictionary(x => x.IngredientId, x => x.AvgPrice);
        }

#if false // another version of this query (fields of another program) (semi-product ingredient table); DbContextExtensions.RecipePricesAndPrepayments.cs holds it
        public static async Task<IEnumerable<Contract.Models.SemiProductIngredient>> GetEntityRecipeWithAverageSelfPrices(this TelviDorDbContext dbContext, int ingredientId)
        {
            var recipeItems = await dbContext.SemiProductIngredients
                .Where(x => x.SemiProductId == ingredientId)
                .OrderBy(x => x.Id)
                .ToArrayAsync();
            // Duplicate ingredient ids are harmless here, since the query groups by ingredient.
            var idList = recipeItems.Select(t => t.IngredientId).ToList();
            var prices = await dbContext.GetAverageIngredientPricesAsync(idList);

            var result = new List<Contract.Models.SemiProductIngredient>(recipeItems.Length);
            foreach (var recipeItem in recipeItems)
            {
                var smartRecipeItem = new Contract.Models.SemiProductIngredient
                {
                    Id = recipeItem.Id,
                    IngredientId = recipeItem.IngredientId,
                    SemiProductId = recipeItem.SemiProductId,
                    ValueFrom = recipeItem.ValueFrom,
                    ValueTo = recipeItem.ValueTo
                };
                // Items whose ingredient has no price keep the default AveragePrice instead of
                // failing.
                if (prices.TryGetValue(recipeItem.IngredientId, out var avgPrice))
                    smartRecipeItem.AveragePrice = avgPrice;
                result.Add(smartRecipeItem);
            }
            return result;
        }
#endif

        public static Task<Account> GetMainCashAccount(this TelviDorDbContext dbContext)
        {
            // If several accounts are flagged main for a type, which one is returned is not
            // defined, because there is no ordering.
            return dbContext.Accounts.FirstOrDefaultAsync(x => x.Type == AccountType.Cash && x.IsMain);
        }

        public static Task<Account> GetMainCardAccount(this TelviDorDbContext dbContext)
        {
            return dbContext.Accounts.FirstOrDefaultAsync(x => x.Type == AccountType.Card && x.IsMain);
        }

        public static Task<Account> GetMainCollectionAccount(this TelviDorDbContext dbContext)
        {
            return dbContext.Accounts.FirstOrDefaultAsync(x => x.Type == AccountType.Collection && x.IsMain);
        }

        public static Task<PaymentTransactionCategoryItem> GetOpeningShiftTransactionCategory(this TelviDorDbContext dbContext)
        {
            return dbContext.PaymentTransactionCategoryItems.FirstOrDefaultAsync(x => x.TransactionCategoryType == PaymentTransactionCategoryType.ShiftOpening);
        }

        /// <summary>
        /// Метод возвращает активную смену
        /// </summary>
        /// <param name="dbContext"></param>
        /// <returns></returns>
        public static async Task<Shift> GetActiveShift(this TelviDorDbContext dbContext)
        {
            // An open shift is one whose Closed value is still DateTime.MinValue. If several are
            // open, the one with the highest Id is returned. If none is open, the result is null.
            var shift = await dbContext.Shifts.OrderByDescending(x => x.Id)
                .FirstOrDefaultAsync(x => x.Closed == DateTime.MinValue);

            return shift;
        }
    }
}
