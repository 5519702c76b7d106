/*
 * Builds the category report. Sales, optional staff meals and returns are each grouped per product
 * in the database, and the titles of every category that appears are loaded in one query. Rows are
 * then merged per category and product in memory. Sales and staff meals go into one list of
 * categories and returns into a second list, and both lists are wrapped in a CategoryGroupedRoot.
 */
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Extensions;
using TelviDor.Shared.Models;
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
        /// <summary>
        /// Builds the category report for the query's date range: sales plus staff meals per
        /// category, with returns in their own per-category list.
        /// </summary>
        [HttpGet("category-grouped")]
        public async Task<CategoryGroupedRoot> GetGroupedCategoriesNew(
            [FromQuery] CategoryReportQuery categoryReportQuery)
        {
            // Both base queries are built from the same categoryReportQuery and run only when they
            // are grouped and listed below.
            var saleQuery = GetBaseCategoryQuery(categoryReportQuery);
            var returnQuery = GetBaseReturnCategoryQuery(categoryReportQuery);
            // SelfPrice is weighted by quantity: rows of 3 and 2 units at a self price of 10 give
            // 50.
            var sold = await saleQuery
                .GroupBy(x => new {
                    x.ProductId,
                    x.Product.ProductCategoryId,
                    x.Product.Title
                })
                .Select(x => new ProductGroupedInCategory
                {
                    ProductTitle = x.Key.Title,
                    CategoryId = x.Key.ProductCategoryId,
                    Count = x.Sum(z => z.Count),
                    Total = x.Sum(z => z.Total),
                    SelfPrice = x.Sum(s => s.SelfPrice * s.Count),
                    ProductId = x.Key.ProductId
                })
                .ToListAsync();
            // Returns use Quantity and Amount for Count and Total, and set no SelfPrice.
            var returned = await returnQuery
                .GroupBy(x => new {
                    x.ProductId,
                    x.Product.ProductCategoryId,
                    x.Product.Title
                })
                .Select(x => new ProductGroupedInCategory
                {
                    ProductTitle = x.Key.Title,
                    CategoryId = x.Key.ProductCategoryId,
                    Count = x.Sum(z => z.Quantity),
                    Total = x.Sum(z => z.Amount),
                    ProductId = x.Key.ProductId
                })
                .ToListAsync();

            // The list stays empty when staff meals are excluded, so the merge below sees sales
            // only.
            var workerOrdered = new List<ProductGroupedInCategory>();
            if (!categoryReportQuery.ExcludeWorkerPersonalOrder)
            {
                // Staff meals are filtered by their order's Created date with both ends inclusive
                // and canceled orders dropped; this query applies no other filter from
                // categoryReportQuery.
                var workerQuery = _dbContext.WorkerPersonalOrderItems
                .Where(x => x.WorkerPersonalOrder.Created >= categoryReportQuery.From &&
                x.WorkerPersonalOrder.Created <= categoryReportQuery.To)
                .Where(x => x.WorkerPersonalOrder.IsCanceled == false)
                .GroupBy(x => new {
                    x.ProductId,
                    x.Product.ProductCategoryId,
                    x.Product.Title
                })
                .Select(x => new ProductGroupedInCategory
                {
                    ProductTitle = x.Key.Title,
                    CategoryId = x.Key.ProductCategoryId,
                    Count = x.Sum(z => z.Count),
                    Total = x.Sum(z => z.Total),
                    ProductId = x.Key.ProductId
                })
                .ToListAsync();
                var workerResult = await workerQuery;
                workerOrdered = workerResult;
            }
        
            // Returned categories are included so a category with only returns still gets its
            // title.
            var categoriesIdList = sold.Concat(workerOrdered).Concat(returned)
                .Select(t => t.CategoryId).Distinct();
            // Maps category id to title in one query; ids without a category row are absent from
            // the dictionary.
            var categoriesQuery = _dbContext.ProductCategories
                .Where(t => categoriesIdList.Contains(t.Id))
                .Select(t => new { Id = t.Id, Title = t.Title })
                .ToDictionaryAsync(t => t.Id, t => t.Title);
            var categories = await categoriesQuery;

            // A product sold and also eaten by staff appears twice in the same category group;
            // both rows go to GetProductsGroupedByProductId.
            var grouped = sold.Concat(workerOrdered)
                .GroupBy(t => t.CategoryId)
                .Select(x => GetProductsGroupedByProductId(x, categories));

            // Returns are grouped on their own, so they are never netted against sales.
            var groupedReturning = (returned).GroupBy(t => t.CategoryId)
                .Select(x => GetProductsGroupedByProductIdReturning(x, categories));

            return new CategoryGroupedRoot(grouped, groupedReturning);
        }

        /// <summary>
        /// Merges the rows of one category by ProductId, summing Count, Total and SelfPrice and
        /// taking the first row's title. A product with a sales row of 5 for 100 and a staff row of
        /// 2 for 20 becomes one row of 7 for 120. Staff rows set no SelfPrice, so the merged
        /// SelfPrice comes from the sales row. A category id with no title gets null.
        /// </summary>
        private static CategoryGrouped GetProductsGroupedByProductId(IGrouping<int, ProductGroupedInCategory> category,
            Dictionary<int, string> categories) => new CategoryGrouped
        {
            CategoryId = category.Key,
            CategoryTitle = categories.GetValueOrDefault(category.Key),
            Products = category.GroupBy(t => t.ProductId).Select(t => new ProductGroupedInCategory
            {
                CategoryId = category.Key,
                ProductId = t.Key,
                ProductTitle = t.First().ProductTitle,
                Count = t.Sum(f => f.Count),
                Total = t.Sum(f => f.Total),
                SelfPrice = t.Sum(f => f.SelfPrice)
            }).ToList()
        };

        /// <summary>
        /// Returns are merged with exactly the same rules as sales.
        /// </summary>
        private static CategoryGrouped GetProductsGroupedByProductIdReturning(IGrouping<int, ProductGroupedInCategory> category,
            Dictionary<int, string> categories) => GetProductsGroupedByProductId(category, categories);
    }
}
