using System;
using System.Collections.Generic;
using Telvidor.Application.Contract.Model;
using Telvidor.Application.Contract.Services;
using TelviDor.Infrastructure;
using System.Threading.Tasks;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.Exceptions;
using TelviDor.Shared.Models;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Linq.Expressions;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;

namespace Telvidor.Application.Services
{
    public partial class ReportService : IReportService
    {
        public async  Task<IEnumerable<ReportPreOrderPerTimeInterval>> GeneratePreorderOverallPerTime(ReportPreOrderPerTimeQuery reportPreOrderPerTimeQuery)
        {
            // Only the date part of ReservedAt is compared, so any time of day on the requested
            // date matches, together with the exact State.
            var q = _dbContext.PreOrderItems
                .Where(x => x.PreOrder.ReservedAt.Date == reportPreOrderPerTimeQuery.Date.Date)
                .Where(x => x.PreOrder.State == reportPreOrderPerTimeQuery.State);

            var listId = reportPreOrderPerTimeQuery.P;
            // A null or empty product list means all products are counted.
            if (reportPreOrderPerTimeQuery.P != null && reportPreOrderPerTimeQuery.P.Any())
            {
                q = q
                    .Where(pItem => listId.Any(id => id == pItem.ProductId));
            }

            // Rows are grouped by reservation hour and product, and the Count of all items in each
            // group is summed. Title is part of the key so it can be projected.
            var dtos =  await q
                .GroupBy(x => new
                {
                    Hour = x.PreOrder.ReservedAt.Hour,
                    ProductId = x.ProductId,
                    Title = x.Product.Title
                })
                .Select(x => new
                {
                    Hour = x.Key.Hour,
                    ProductTitle = x.Key.Title,
                    ProductId = x.Key.ProductId,
                    Count = x.Sum(t=>t.Count)
                })
                .ToListAsync();

            var result = new List<ReportPreOrderPerTimeInterval>();

            for (int i = 0; i < dtos.Count; i++)
            {
                int to_Hour = dtos[i].Hour + 1;
                int to_Minute = 00;

                // Hour 23 would give To = 24:00, which TimeSpan holds as one whole day, so the
                // last slot is capped at 23:59. For example, Hour 23 gives From 23:00 and To
                // 23:59, while Hour 9 gives 09:00 to 10:00.
                if (to_Hour == 24)
                {
                    to_Hour = 23;
                    to_Minute = 59;
                }
                
                var dto = new ReportPreOrderPerTimeInterval
                {
                    From = TimeSpan.FromHours(dtos[i].Hour),
                    To = TimeSpan.FromHours(to_Hour).Add(TimeSpan.FromMinutes(to_Minute)),
                    ProductId = dtos[i].ProductId,
                    ProductTitle = dtos[i].ProductTitle,
                    Count = dtos[i].Count
                };

                result.Add(dto);
            }
            // Only From sets the order, so rows within the same hour have no defined order here.
            return result.OrderBy(x => x.From);
        }

        #region GetIngredientHistory

#if false // another version of the ingredient history (unit-type table and movement-history function of another program); ReportService.OverallStatsAndCanceledReport.cs holds IngredientWarehouseQuery
        /// <summary>
        /// Each instance is one ingredient and warehouse pair, with the ids of its categories.
        /// </summary>
        private sealed class IngredientWarehouseQuery
        {
            public int Id { get; set; }
            public string Title { get; set; }
            public string UnitType { get; set; }
            public int WarehouseId { get; set; }
            public string WarehouseTitle { get; set; }
            public int[]? IngredientCategories { get; set; }
        }
#endif

#if false // another version of the ingredient history; the contract method is served by ReportService.IngredientMovement.cs
        public async Task<PaginationIngredientMovementObject<ReportIngredientHistoryDto>> GetIngredientHistory(ReportIngredientHistoryQuery reportIngredientHistoryQuery)
        {
            // The second from has no join condition, so every ingredient is paired with every
            // warehouse. With 10 ingredients and 3 warehouses that makes 30 rows, and counting and
            // paging work on these pairs, not on ingredients.
            IQueryable<IngredientWarehouseQuery> q =
                from ingredient in _dbContext.Ingredients
                join unittype in _dbContext.IngredientUnitTypes
                    on ingredient.IngredientUnitTypeId equals unittype.Id
                from warehouse in _dbContext.Warehouses
                select new IngredientWarehouseQuery
                {
                    Id = ingredient.Id,
                    Title = ingredient.Title,
                    UnitType = unittype.Title,
                    WarehouseId = warehouse.Id,
                    WarehouseTitle = warehouse.Title,
                    IngredientCategories = ingredient.IngredientCategories
                        .Select(x => x.IngredientCategoryId)
                        .ToArray()
                };

            // Category
            if (reportIngredientHistoryQuery.IngredientCategories != null)
            {
                // A null or empty list leaves the category filter off. The same rule applies to
                // the ingredient and warehouse filters below.
                if (reportIngredientHistoryQuery.IngredientCategories.Any())
                {
                    var categoryIds = reportIngredientHistoryQuery.IngredientCategories;

                    // An ingredient matches if any one of its categories is in the filter. An
                    // ingredient with no categories never matches.
                    q = q
                        .Where(x => categoryIds.Intersect(x.IngredientCategories).Any());
                }
            }

            // Ingredient
            if (reportIngredientHistoryQuery.Ingredients != null)
            {
                if (reportIngredientHistoryQuery.Ingredients.Any())
                {
                    var ingredienIds = reportIngredientHistoryQuery.Ingredients;

                    q = q
                        .Where(x => ingredienIds.Contains(x.Id));
                }
            }

            // Warehouse
            if (reportIngredientHistoryQuery.Warehouses != null)
            {
                if (reportIngredientHistoryQuery.Warehouses.Any())
                {
                    var warehouseIds = reportIngredientHistoryQuery.Warehouses;

                    q = q
                        .Where(x => warehouseIds.Contains(x.WarehouseId));
                }
            }

            // This count runs after all filters and before Skip/Take, so TotalItem covers every
            // matching pair, not just this page.
            var totalItem = await q.CountAsync();

            q = q.OrderBy(x => x.Id).ThenBy(x => x.WarehouseId);

            // An offset at or past the total skips nothing, so a page beyond the end returns the
            // first PerPage rows. For example, Page 5 with PerPage 20 and 50 rows gives offset 80,
            // which is not below 50, so rows 1 to 20 come back.
            if ((reportIngredientHistoryQuery.Page - 1) * reportIngredientHistoryQuery.PerPage < totalItem)
            {
                q = q.Skip((reportIngredientHistoryQuery.Page - 1) * reportIngredientHistoryQuery.PerPage);
            }
            q = q.Take(reportIngredientHistoryQuery.PerPage);

            var ingredients = await q.ToListAsync();

            // Movement totals are fetched for the whole query rather than the page, then matched
            // in memory by ingredient and warehouse.
            var aggregates = await _dbContext.GetIngredientMovementHistory(reportIngredientHistoryQuery);

            // All categories are loaded once and then picked per row in memory by the ids gathered
            // in the projection.
            var categories = await _dbContext.IngredientCategories.ToArrayAsync();

            var items = ingredients.Select(i =>
            {
                var aggregate = aggregates
                    .FirstOrDefault(a => a.IngredientId == i.Id && a.WarehouseId == i.WarehouseId);

                // A pair with no matching aggregate reports zero for every quantity, amount and
                // remainder.
                var incomeQuantity = aggregate?.IncomeQuantity ?? decimal.Zero;
                var outcomeQuantity = aggregate?.OutcomeQuantity ?? decimal.Zero;
                var incomeAmount = aggregate?.IncomeAmount ?? decimal.Zero;
                var outcomeAmount = aggregate?.OutcomeAmount ?? decimal.Zero;
                var inventoryQuantity = aggregate?.InventoryCount ?? decimal.Zero;
                var remainder = aggregate?.Remainder ?? decimal.Zero;

                return new ReportIngredientHistoryDto
                {
                    IngredientId = i.Id,
                    IngredientTitle = i.Title,
                    UnitTypeTitle = i.UnitType,

                    WarehouseId = i.WarehouseId,
                    WarehouseTitle = i.WarehouseTitle,

                    TotalIncomeQuantity = incomeQuantity,
                    TotalOutcomeQuantity = outcomeQuantity,
                    IncomeAmount = incomeAmount,
                    OutcomeAmount = outcomeAmount,
                    InventoryQuantity = inventoryQuantity,
                    Remainder = remainder,

                    IngredientCategories = categories
                        .Where(t => i.IngredientCategories.Contains(t.Id))
                };
            })
            .ToList();

            return new PaginationIngredientMovementObject<ReportIngredientHistoryDto>()
            {
                Items = items,
                TotalItem = totalItem
            };
        }
#endif

        #endregion
    }
}
