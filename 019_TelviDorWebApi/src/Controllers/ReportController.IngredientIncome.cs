using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models.ReportModels;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Controllers
{
    public partial class ReportController : BaseController
    {
#if false // other version (Dapper LocalDbTransactionParameter/QueryResultAsync, ProductsByDayOfWeekInfo); GET report/by-products-per-day-of-week is served by GetProductsSoldInPeriodReport in ReportController.ProductsByDayOfWeek.cs
        [HttpGet("ProductsByDayOfWeek")]
        public async Task<IEnumerable<ReportProductsByDayOfWeek>> GetProductsByDayOfWeek(DateTime fromDate,
            DayOfWeek dayOfWeek, int categoryId = 0)
        {
            // The window starts four weeks (28 days) before fromDate. For fromDate 2 March it
            // becomes 3 February.
            var from = fromDate.AddDays(-7 * 4);

            var categoryIdParam = new LocalDbTransactionParameter("CategoryId", categoryId);
            var fromDateParam = new LocalDbTransactionParameter("FromDate", from);
            var dayparam = new LocalDbTransactionParameter("DayOfWeek", dayOfWeek);

            var result = await QueryResultAsync<ProductsByDayOfWeekInfo, ReportProductsByDayOfWeek>(
                "ProductsByDayOfWeek",
                1000000, categoryIdParam, fromDateParam, dayparam);

            // Rows from the stored query come one per product and date. Grouping by id, name and
            // price folds them into one entry per product with its daily counts. If the same
            // product id comes with two prices, it appears twice.
            return result.GroupBy(t => new { t.ProductId, t.ProductName, t.ProductPrice }).Select(z => new ReportProductsByDayOfWeek
            {
                ProductName = z.Key.ProductName,
                ProductPrice = z.Key.ProductPrice,
                CheckItemsCountPerDay = z.Select(q => new ProductCountPerDate()
                {
                    CheckItemsCount = q.ItemCountPerDay,
                    Date = q.OptDateCreated
                })
            });
        }
#endif



        [HttpGet("IncomingReport")]
        public async Task<PaginationIncomeObject<IngredientIncomeDto>> GetIncomingReport(DateTime from, DateTime to, int categoryId = 0,
            int warehouseId = 0, bool ignorePagination = true, int currentPage = 1, int pageSize = 20)
        {
            // Only closed deliveries count. Both bounds compare dates only, so every delivery
            // created on the day "to" is included.
            var query = _dbContext.IncomeItems.Where(x => x.Income.IncomeStatus == IncomeStatus.Accepted)
                .Where(x => x.Income.Created.Date >= from.Date && x.Income.Created.Date <= to.Date);

            // A categoryId or warehouseId of 0 means no filter.
            if (categoryId != default)
            {
                query = query
                    .Where(f => f.Ingredient.IngredientCategoryIngredients
                        .Any(t => t.IngredientCategoryId == categoryId));
            }

            if (warehouseId != default)
            {
                query = query.Where(f => f.Income.WarehouseId == warehouseId);
            }

            // Grouping includes the ingredient and unit titles so they can be projected from the
            // key. The database computes the sums and the average per ingredient.
            var final = query.GroupBy(f => new { f.IngredientId, f.Ingredient.Title, UnitTypeTitle = f.Ingredient.UnitType.Title })
                .Select(x => new IngredientIncomeDto()
                {
                    Ingredient = new IngredientDto()
                    {
                        Id = x.Key.IngredientId,
                        Title = x.Key.Title,
                        UnitType = new UnitType() { Title = x.Key.UnitTypeTitle }
                    },
                    IncomeCount = x.Sum(f => f.IncomedQuantity),
                    AveragePrice = x.Average(f => f.Price),
                    Total = x.Sum(t => t.IncomedQuantity * t.Price),
                });

            List<IngredientIncomeDto> response = default;
            if (ignorePagination)
            {
                response = await final.OrderBy(t => t.Ingredient.Title).ToListAsync();
            }
            else
            {
                // currentPage is 1-based. Page 3 with pageSize 20 skips 40 rows and takes the next
                // 20.
                response = await final
              .OrderBy(x => x.Ingredient.Title)
              .Skip((currentPage - 1) * pageSize)
              .Take(pageSize).AsNoTracking()
              .ToListAsync();
            }

            // ItemsCount counts the groups, not the page, so the client can compute how many pages
            // there are. The totals are taken over the whole filtered query, regardless of paging.
            return new PaginationIncomeObject<IngredientIncomeDto>()
            {
                Items = response,
                ItemsCount = await final.CountAsync(),
                TotalAmount = await query.SumAsync(t => t.IncomedQuantity * t.Price),
                TotalQuantity = await query.SumAsync(t => t.IncomedQuantity),
            };
        }
    }
}
