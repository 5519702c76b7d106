/*
 * Builds per-shift summaries from the class's database context. One method totals the cost of live
 * service items for each service in a single grouped query. The other gathers items from canceled
 * orders and removed items in one combined query, then groups them in memory by category and
 * product.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Models;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using Microsoft.EntityFrameworkCore;

namespace Telvidor.Application.Services
{
    public partial class ShiftQueryService: IShiftQueryService
    {
        public async Task<IEnumerable<ShiftServiceItemDto>> GetShiftServiceItems(int shiftId)
        {
            // An item counts only when neither it nor its order is canceled. Grouping on id and
            // title gives one row per service; for example, items costing 5 and 7 give a Total of
            // 12.
            return await (from t in _dbContext.OrderServiceItems
                    where t.Order.WorkerShiftId == shiftId && !t.Order.IsCanceled && !t.IsCanceled
                    select t).GroupBy(t => new
                {
                    ServiceId = t.ServiceId,
                    Title = t.Service.Title
                }).Select(t => new ShiftServiceItemDto
                {
                    Title = t.Key.Title,
                    Id = t.Key.ServiceId,
                    Total = t.Sum(f => f.Cost)
                }).ToListAsync();
        }

        private async Task<IEnumerable<CategoryMin>> GenerateRemovedAndCanceledOrderItemsWorkerShift(int shiftId)
        {
            // Every item of a canceled order is included, whether or not the item itself was
            // canceled.
            var h = _dbContext.Orders
                .Where(x => x.WorkerShiftId == shiftId)
                .Where(x => x.IsCanceled)
                .SelectMany(f => f.OrderItems)
                .Select(x => new
                {
                    Count = x.Count,
                    Price = x.Price,
                    Total = x.Total,
                    Title = x.Product.Title,
                    CategoryTitle = x.Product.ProductCategory.Title,
                    ProductCategoryId = x.Product.ProductCategoryId,
                    ProductId = x.ProductId
                });
            var i = _dbContext.RemovedOrderItems
                .Where(x => x.Order.WorkerShiftId == shiftId)
                .Select(x => new
                {
                    Count = x.Count,
                    Price = x.Price,
                    Total = x.Total,
                    Title = x.Product.Title,
                    CategoryTitle = x.Product.ProductCategory.Title,
                    ProductCategoryId = x.Product.ProductCategoryId,
                    ProductId = x.ProductId
                });
            // Both projections have the same anonymous shape, so Concat can join them into one
            // query before it runs.
            var result = await h.Concat(i).ToListAsync();
            var l = new List<CategoryMin>();
            foreach (var s in result.GroupBy(x => x.ProductCategoryId))
            {
                // The category title comes from the first row. Products is a deferred Select over
                // the in-memory groups, so it is evaluated only when enumerated.
                CategoryMin t = new CategoryMin
                {
                    Title = s.First().CategoryTitle,
                    Products = s.GroupBy(f => f.ProductId).Select(p => new ProductMin
                    {
                        Count = p.Sum(f => f.Count),
                        Price = p.First().Price,
                        Title = p.First().Title,
                        Total = p.Sum(f => f.Count * f.Price)
                    })
                };
                l.Add(t);
            }
            return l;
        }
    }
}
