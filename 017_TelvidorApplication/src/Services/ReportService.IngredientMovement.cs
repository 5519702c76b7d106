/*
 * Builds a report of ingredient movement, one row per ingredient and warehouse pair, skipping
 * pairs whose ingredient or warehouse is deleted. The pairs are filtered, counted and then paged
 * in the database. A raw SQL aggregate is then run only for the ingredient and warehouse ids on
 * the page, over the requested From and To period. The aggregate rows are joined to the pairs in
 * memory, and the report totals are summed from them.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using Mapster;
using Telvidor.Application.Contract.Model;
using Telvidor.Application.SQLQueries;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using Microsoft.EntityFrameworkCore;
using Npgsql;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Common;

namespace Telvidor.Application.Services
{
    public partial class ReportService : IReportService
    {
        /// <summary>
        /// Each filter is added onto the same IQueryable, so the count and the page both see every
        /// filter that applies.
        /// </summary>
        public async Task<PaginationIngredientMovementObject<ReportIngredientHistoryDto>> GenerateIngredientMovement(
            ReportIngredientHistoryQuery reportIngredientHistoryQuery)
        {
            var query = _dbContext.IngredientWarehouses
                .Where(f => !f.Warehouse.IsDeleted)
                .Where(f => !f.Ingredient.IsDeleted)
                .AsNoTracking()
                .Select(t => new IngredientWarehouseQuery
                {
                    Id = t.IngredientId,
                    Title = t.Ingredient.Title,
                    UnitType = t.Ingredient.UnitType.Title,
                    WarehouseId = t.WarehouseId.Value,
                    WarehouseTitle = t.Warehouse.Title,
                    IngredientCategories = t.Ingredient.IngredientCategoryIngredients
                        .Select(f => f.IngredientCategoryId).ToList()
                });

            if (!string.IsNullOrWhiteSpace(reportIngredientHistoryQuery.Search))
            {
                // EF.Functions.ILike is PostgreSQL's case-insensitive LIKE. Wrapping the search in
                // % matches it anywhere in the title, so "mil" matches "Milk".
                query = query.Where(t => EF.Functions.ILike(t.Title,
                    string.Format("%{0}%", reportIngredientHistoryQuery.Search)));
            }

            // An id of zero means no filter here, and the same holds for CategoryId below.
            if (reportIngredientHistoryQuery.WarehouseId != default(int))
            {
                query = query.Where(t => t.WarehouseId == reportIngredientHistoryQuery.WarehouseId);
            }

            if (reportIngredientHistoryQuery.CategoryId != default(int))
            {
                query = query.Where(t =>
                    t.IngredientCategories.Contains(reportIngredientHistoryQuery.CategoryId));
            }

            // The count is taken before Skip and Take, so ItemsCount is the number of all matching
            // pairs, not the size of the page.
            var itemsCount = await query.CountAsync();

            if (!reportIngredientHistoryQuery.SkipPagination)
            {
                // The page number starts at 1. For example, page 3 with a page size of 20 skips 40
                // rows and takes the next 20. Ordering by title and then warehouse gives the pages
                // a stable order.
                query = query
                    .OrderBy(t => t.Title)
                    .ThenBy(t => t.WarehouseTitle)
                    .Skip((reportIngredientHistoryQuery.CurrentPage - 1) * reportIngredientHistoryQuery.PageSize)
                    .Take(reportIngredientHistoryQuery.PageSize);
            }
            else
            {
                // Without paging every match is returned, ordered by title only.
                query = query
                    .OrderBy(t => t.Title);
            }

            var ingredientWarehouses = await query.ToListAsync();

            var ingredientIds = ingredientWarehouses.Select(t => t.Id).ToList();
            var warehouseIds = ingredientWarehouses.Select(i => i.WarehouseId).ToArray();

            var aggregates = await _dbContext.Set<IngredientMovementAggregate>()
                .FromSqlRaw(IngredientMovementQuery.SQL,
                    new NpgsqlParameter("from", reportIngredientHistoryQuery.From),
                    new NpgsqlParameter("to", reportIngredientHistoryQuery.To),
                    new NpgsqlParameter("ingredientIds", ingredientIds),
                    new NpgsqlParameter("warehouseIds", warehouseIds)
                )
                .ToListAsync();

            // All categories are loaded once and picked per row in memory.
            var categories = await _dbContext.IngredientCategories
                .ToArrayAsync();

            // Each row takes the aggregate of its own ingredient and warehouse; a pair without one
            // reports zero.
            var items = ingredientWarehouses.Select(t =>
            {
                // This is a linear search for each row, so the cost grows with the page size times
                // the number of aggregate rows.
                var aggregate = aggregates.FirstOrDefault(a => a.IngredientId == t.Id && a.WarehouseId == t.WarehouseId);
                return new ReportIngredientHistoryDto
                {
                    IngredientId = t.Id,
                    IngredientTitle = t.Title,
                    UnitTypeTitle = t.UnitType,
                    WarehouseId = t.WarehouseId,
                    WarehouseTitle = t.WarehouseTitle,
                    TotalIncomeQuantity = aggregate?.IncomeQuantity ?? 0,
                    TotalOutcomeQuantity = aggregate?.OutcomeQuantity ?? 0,
                    IncomeAmount = aggregate?.IncomeAmount ?? 0,
                    OutcomeAmount = aggregate?.OutcomeAmount ?? 0,
                    InventoryQuantity = aggregate?.InventoryCount ?? 0,
                    Remainder = aggregate?.Remainder ?? 0,
                    IngredientCategories = categories.Where(c => t.IngredientCategories.Contains(c.Id))
                };
            }).ToList();

            // These totals are summed over every aggregate row the SQL returned, not over the
            // items built above.
            var tup = new
            {
                TotalIncomeQuantity = aggregates.Sum(a => a.IncomeQuantity),
                TotalOutcomeQuantity = aggregates.Sum(a => a.OutcomeQuantity),
                TotalIncomeAmount = aggregates.Sum(a => a.IncomeAmount),
                TotalOutcomeAmount = aggregates.Sum(a => a.OutcomeAmount)
            };

            return new PaginationIngredientMovementObject<ReportIngredientHistoryDto>()
            {
                Items = items,
                ItemsCount = itemsCount,
                TotalIncomeAmount = tup.TotalIncomeAmount,
                TotalOutcomeAmount = tup.TotalOutcomeAmount,
                TotalOutcomeQuantity = tup.TotalOutcomeQuantity,
                TotalIncomeQuantity = tup.TotalIncomeQuantity,
                TotalAmount = tup.TotalIncomeAmount - tup.TotalOutcomeAmount,
            };
        }
    }
}
