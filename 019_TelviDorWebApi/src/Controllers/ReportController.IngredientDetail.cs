/*
 * Builds a paged report of how much of one ingredient was consumed within a date range, optionally
 * limited to one warehouse. Consumption rows are grouped in the database into one row per order or
 * worker personal order, with their consume counts summed. Only the requested page is loaded, and
 * each of its rows is then filled in through separate lookups. The total count comes from the same
 * grouped query without paging.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Controllers
{
    public partial class ReportController : BaseController
    {
        /// <summary>
        /// Kept out of routing, so it is reached only by being called from code.
        /// </summary>
        [NonAction]
        public async Task<PaginationObject<ReportIngredientDetailModel>> GetIngredientOut(int warehouseId,
            int ingredientId,
            DateTime from,
            DateTime to,
            int pageSize,
            int currentPage)
        {
            // The query stays deferred and runs twice, once for the page and once for the count.
            // Both date bounds are inclusive, and a warehouseId of 0 means all warehouses.
            var items = _dbContext.OrderOutComeItems
                .Where(x => x.OrderOutCome.Created >= from && x.OrderOutCome.Created <= to)
                .WhereIf(warehouseId != 0, x => x.WarehouseId == warehouseId)
                .Where(x => x.IngredientId == ingredientId)
                .GroupBy(x => new { x.OrderOutCome.OrderId, x.OrderOutCome.WorkerPersonalOrderId })
                .Select(x => new ReportIngredientDetailModel()
                {
                    OrderId = x.Key.OrderId,
                    WorkerPersonalOrderId = x.Key.WorkerPersonalOrderId,
                    Count = x.Sum(x => x.TotalConsumeCount)
                });

            var ingredient =
                await _dbContext.Ingredients.Include(x => x.UnitType).FirstOrDefaultAsync(x => x.Id == ingredientId);

            // currentPage is 1-based: page 3 with pageSize 20 skips 40 groups and takes the next
            // 20.
            var pageItems = await items
                .Skip((currentPage - 1) * pageSize)
                .Take(pageSize)
                .AsNoTracking()
                .ToListAsync();

            foreach (var item in pageItems)
            {
                #region Get Order Data

                // A row without OrderId is treated as a worker personal order. Such rows are
                // always typed Individual and keep the default IsCallCenter.
                if (item.OrderId != null)
                {
                    var type = await _dbContext.Orders
                        .Where(x => x.Id == item.OrderId)
                        .Select(x => new
                        {
                            orderType = x.OrderType,
                            created = x.Created,
                            isCallCenter = (int)x.ExternalOrder == 1
                        })
                        .FirstOrDefaultAsync();
                    item.Created = type.created;
                    item.OrderType = type.orderType;
                    item.IsCallCenter = type.isCallCenter;
                }
                else
                {
                    var type = await _dbContext.WorkerPersonalOrders
                        .Where(x => x.Id == item.WorkerPersonalOrderId)
                        .Select(x => new
                        {
                            orderType = OrderType.Individual,
                            created = x.Created
                        })
                        .FirstOrDefaultAsync();
                    item.Created = type.created;
                    item.OrderType = type.orderType;
                }

                // Every row gets the unit type from the ingredient loaded once above.
                item.UnitType = ingredient.UnitType;

                #endregion
            }

            var result = new PaginationObject<ReportIngredientDetailModel>();

            // Counts the groups across all pages, not just the rows on this page.
            result.ItemsCount = await items.CountAsync();
            result.Items = pageItems;

            return result;
        }
    }
}
