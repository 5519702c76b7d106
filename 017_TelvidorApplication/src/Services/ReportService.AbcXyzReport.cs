/*
 * Builds an ABC/XYZ analysis of paid order items, either per product or per product category, for
 * a set of categories and a closing-date range. One filtered item query feeds two passes: the
 * first gives each group's totals and the second gives per-period quantities. Shares of turnover,
 * quantity and profit are then set on the shared result objects, and from them the ABC classes.
 * XYZ classes come from the spread of the per-period quantities.
 */
using Telvidor.Application.Contract.Model;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Enumerations;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Telvidor.Application.Services
{
    public partial class ReportService : IReportService
    {
        public async Task<IEnumerable<ABCXYZResult>> GenerateABCXYZByProducts(ABCZYZQuery aBCZYZQuery)
        {
            // A null category list becomes an empty list, and Contains on an empty list matches
            // nothing, so the result is then empty.
            if (aBCZYZQuery.Cat == null)
            {
                aBCZYZQuery.Cat = new List<int>();
            }
            // This query is not run here: it is run twice, once for the totals and once for the
            // period variations, with the same filters both times. The date bounds compare only
            // the date part of Closed and include both ends.
            var times = _dbContext.OrderItems.OnlyPayed()
                .Where(f=> aBCZYZQuery.Cat.Contains(f.Product.ProductCategoryId))
                .Where(f => f.Order.Closed.Date >= aBCZYZQuery.From && f.Order.Closed.Date <= aBCZYZQuery.To);

            bool groupByCategory = aBCZYZQuery.View == ABCXYZDView.Category;

            // Profit is Total minus Count times SelfPrice, and SelfPrice becomes the total cost.
            // An item with Total 100, Count 2 and SelfPrice 30 adds 40 to profit and 60 to cost.
            var dataQ = (await times.GroupBy(f => groupByCategory
                        ? new
                        {
                            Id= f.Product.ProductCategoryId,
                            Name= f.Product.ProductCategory.Title,
                        }
                        : new 
                        {
                            Id = f.ProductId,
                            Name = f.Product.Title,
                        })
                .Select(f => new ABCXYZResult()
                {
                    Id = f.Key.Id,
                    Name = f.Key.Name,
                    SalesAmount = f.Sum(o => o.Total),
                    SalesCount = f.Sum(o => o.Count),
                    Profit = f.Sum(o => o.Total - (o.Count * o.SelfPrice)),
                    SelfPrice = f.Sum(o => o.SelfPrice * o.Count)
                }).ToListAsync());

            if (!groupByCategory)
            {
                // In product view the category of each product is looked up from products loaded
                // with the same category filter.
                var prCategoryPairs = await _dbContext.Products
                    .Where((product) => aBCZYZQuery.Cat.Contains(product.ProductCategoryId))
                    .Select(f => new
                    {
                        Id = f.Id,
                        ProductCategoryId = f.ProductCategoryId,
                        Title = f.ProductCategory.Title

                    })
                    .ToListAsync();

                foreach (var data in dataQ)
                {
                    var first = prCategoryPairs.FirstOrDefault(t=> t.Id == data.Id);

                    data.CategoryId = first.ProductCategoryId;
                    data.CategoryName = first.Title;
                }
            }

            //Вариации продаж
            var variationsQ = new List<VariationPeriodData>();

            // The buckets use Created, while the range filter uses Closed. A day or month with no
            // sales gives no row. Any other Period value leaves the list empty.
            if (aBCZYZQuery.Period == XYZVariationPeriod.Day)
            {
                variationsQ = (await times.GroupBy(o => new { Date = o.Created.Date, Id = groupByCategory ? o.Product.ProductCategoryId : o.ProductId })
                .Select(g => new VariationPeriodData()
                {
                    Quantity = g.Sum(o => o.Count),
                    Id = g.Key.Id
                }).ToListAsync());
            }
            else if (aBCZYZQuery.Period == XYZVariationPeriod.Month)
            {
                variationsQ = (await times.GroupBy(o => new { Month = o.Created.Month, Year = o.Created.Year, Id = groupByCategory ? o.Product.ProductCategoryId : o.ProductId })
                .Select(g => new VariationPeriodData()
                {
                    Quantity = g.Sum(o => o.Count),
                    Id = g.Key.Id
                }).ToListAsync());
            }

            // Grand totals are the denominators for the percentage shares. A zero total gives a
            // share of zero.
            var SalesAmountSum = dataQ.Sum(p => p.SalesAmount);
            var SalesCountSum = dataQ.Sum(p => p.SalesCount);
            var ProfitSum = dataQ.Sum(p => p.Profit);

            // These sorted lists hold the same objects as dataQ, so the shares set in the next
            // loop are seen through them.
            var dataSalesAmount = dataQ.OrderByDescending(p => p.SalesAmount).ToList();
            var dataSalesCount = dataQ.OrderByDescending(p => p.SalesCount).ToList();
            var dataProfit = dataQ.OrderByDescending(p => p.Profit).ToList();

            foreach (var p in dataQ.OrderByDescending(f => f.SalesAmount))
            {
                // A group with 250 in sales out of 1000 gets a share of 25.
                p.ShareInTurnover = SalesAmountSum == 0 ? 0 : p.SalesAmount * 100 / SalesAmountSum;
                p.ShareInTurnoverQuantity = SalesCountSum == 0 ? 0 : p.SalesCount * 100 / SalesCountSum;
                p.ShareInTurnoverProfit = ProfitSum == 0 ? 0 : p.Profit * 100 / ProfitSum;

                // This gathers the per-period quantities of this id, one value for each day or
                // month in which it sold.
                var variationsMap = variationsQ.Where(f => f.Id == p.Id).Select(f => f.Quantity).ToList();

                p.CoefficientOfVariation = StatisticsHelper.CoefficientOfVariation(variationsMap);
                p.XYZ = GetXYZCategory(p.CoefficientOfVariation);
            }

            // This must run after the loop above: GetABCCategory reads the shares of the other
            // groups through the sorted lists, so every share has to be set first.
            foreach (var p in dataQ.OrderByDescending(f => f.SalesAmount))
            {
                p.ABC_Profit = GetABCCategory(aBCZYZQuery.A, aBCZYZQuery.B, dataProfit, p, f => f.ShareInTurnoverProfit);
                p.ABC_Sales = GetABCCategory(aBCZYZQuery.A, aBCZYZQuery.B, dataSalesAmount, p, f => f.ShareInTurnover);
                p.ABC_Count = GetABCCategory(aBCZYZQuery.A, aBCZYZQuery.B, dataSalesCount, p, f => f.ShareInTurnoverQuantity);
            }

            // The results are copied into new objects and ordered by the sales class, then by
            // turnover share, largest first.
            var d = dataQ.Select(p => new ABCXYZResult()
            {
                SalesAmount = p.SalesAmount,
                ABC_Sales = p.ABC_Sales,
                SalesCount = p.SalesCount,
                ABC_Count = p.ABC_Count,
                CoefficientOfVariation = p.CoefficientOfVariation,
                XYZ = p.XYZ,
                ShareInTurnover = p.ShareInTurnover,
                ShareInTurnoverQuantity = p.ShareInTurnoverQuantity,
                Id = p.Id,
                Name = p.Name,
                CategoryId = p.CategoryId,
                CategoryName = p.CategoryName,
                Profit = p.Profit,
                ABC_Profit = p.ABC_Profit,
                SelfPrice = p.SelfPrice,
                ShareInTurnoverProfit = p.ShareInTurnoverProfit,
            })
                   .OrderBy(f => f.ABC_Sales)
                   .ThenByDescending(f => f.ShareInTurnover)
                   .ToList();
            return d;
        }
    }
}
