/*
 * Builds a per-ingredient consumption report over a date range. Outcome items are joined to their
 * outcomes, filtered by the outcome's Created date with both ends inclusive and optionally by
 * warehouse, then grouped by ingredient with consume and loss counts summed. The groups are either
 * paged by title or returned whole, and each gets its unit type. The result also carries the group
 * count and the summed consumption of all groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Controllers
{
    public partial class ReportController : BaseController
    {
        /// <summary>
        /// Not routed; called directly with a 1-based page number.
        /// </summary>
        [NonAction]
        public async Task<PaginationObjectWithTotal<ReportIngredient>> GetReportDailyIngredient(int warehouseId, DateTime from, DateTime to, int currentPage = 1, int pageSize = 20, bool ignorePagination = false)
        {
            var outcomes =
                _dbContext.OrderOutComes.Join(_dbContext.OrderOutComeItems, outcome => outcome.Id, outComeItem => outComeItem.OrderOutComeId, (outcome, outComeItem) => new { outcome, outComeItem })
                    .Where(x => x.outcome.Created >= from  && x.outcome.Created <= to)
                    .Select(t => t.outComeItem);
            // A warehouseId of 0 means all warehouses.
            if (warehouseId != 0)
            {
                outcomes = outcomes.Where(t => t.WarehouseId == warehouseId);
            }
            // Grouping by id and title gives one row per ingredient: items counted 3 and 2 with
            // losses 1 and 0 give a row with Count 5 and LossCount 1.
            var query = outcomes
                .GroupBy(t => new { t.IngredientId, t.Ingredient.Title })
                 .Select(grouped => new ReportIngredient
                 {
                     Count = grouped.Sum(x => x.TotalConsumeCount),
                     LossCount = grouped.Sum(x => x.LossCount),
                     IngredientId = grouped.Key.IngredientId,
                     Title = grouped.Key.Title
                 });
            List<ReportIngredient> items = null;
            if (!ignorePagination)
            {
                // Skip is (currentPage - 1) * pageSize, so page 3 with size 20 skips 40 groups;
                // currentPage must start at 1.
                items = await query.OrderBy(x => x.Title).Skip((currentPage - 1) * pageSize).Take(pageSize).AsNoTracking().ToListAsync();
            }
            else {
                // This path applies no ordering, so rows come back in whatever order the database
                // returns.
                items = await query.ToListAsync();
            }
            foreach (var item in items)
            {
                // Unit types are loaded with one query per returned item.
                var ingredient = await _dbContext.Ingredients.Include(x => x.UnitType).FirstOrDefaultAsync(x => x.Id == item.IngredientId);
                item.UnitType = ingredient.UnitType;
            }

            // ItemsCount and Total are computed over every group, not just the current page.
            var res = new PaginationObjectWithTotal<ReportIngredient>
            {
                ItemsCount = await query.CountAsync(),
                Items = items,
                Total = await query.SumAsync(t => t.Count)
            };


            return res;
        }
    }
}
