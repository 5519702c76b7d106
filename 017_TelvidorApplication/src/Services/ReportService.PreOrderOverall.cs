using Telvidor.Application.Common.Services;
using Telvidor.Application.Contract.Model;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Extensions;
using Microsoft.AspNetCore.Http;
using DbContextExtensions = Telvidor.Application.Extensions.DbContextExtensions;

namespace Telvidor.Application.Services
{
    public partial class ReportService : IReportService
    {
#if false // another version of the pre-order reports (interval/paging query members of another program)
        public async Task<IEnumerable<ReportPreOrderPerTimeInterval>> PreOrderPerTimeAsync(ReportPreOrderPerTimeQuery reportPreOrderPerTimeQuery)
        {
            // Day is handled further down by grouping on the database side. Month and Year load
            // one row per pre-order first.
            if (reportPreOrderPerTimeQuery.Interval != PreOrderTimeInterval.Day)
            {
                var orders = await this._dbContext.PreOrders
                .Where(x => x.ReservedAt >= reportPreOrderPerTimeQuery.From && x.ReservedAt <= reportPreOrderPerTimeQuery.To)
                    .Select(x => new {
                        x.Id,
                        Value = x.ReservedAt,
                        x.Total,
                        Format = EF.Functions.ToChar(x.ReservedAt, reportPreOrderPerTimeQuery.Interval == PreOrderTimeInterval.Month ? "mm-yyyy" : "yyyy")
                    })
                    .ToListAsync();
                // Rows are grouped in memory after loading. Value keeps the earliest ReservedAt of
                // each group so that the later sort puts the periods in time order, not in the
                // order of the Format text.
                var item = orders
                    .GroupBy(t => t.Format)
                    .Select(t => new ReportPreOrderPerTimeInterval { Format = t.Key, Count = t.Count(), Value = t.Min( q => q.Value), Total = t.Sum(w => w.Total) }).AsEnumerable();
                return item.OrderBy(t => t.Value);
            }

            var query = this._dbContext.PreOrders.Where(x => x.ReservedAt >= reportPreOrderPerTimeQuery.From && x.ReservedAt <= reportPreOrderPerTimeQuery.To);

            var orderPerDaysGroup = query.GroupBy(x => x.ReservedAt.Date);
            // The day itself is the group key and serves as Value. The sort on the following line
            // therefore runs oldest first after the rows are loaded.
            var ordersPerDays = await orderPerDaysGroup.Select(t => new ReportPreOrderPerTimeInterval { Format = t.Key.ToString("yyyy-MM-dd"), Count = t.Count(), Value = t.Key, Total = t.Sum(w => w.Total) }).ToListAsync();
            return ordersPerDays.OrderBy(x => x.Value);
        }
#endif

#if false // another version of the pre-order reports (interval/paging query members of another program)
        public async Task<PaginationObjectWithTotal<ReportOrderPerDay>> TotalPerTimeAsync(ReportPreOrderPerTimeQuery reportPreOrderPerTimeQuery)
        {
            // Unlike PreOrderPerTimeAsync, pre-orders whose State is 2 are left out of every
            // interval here.
            var query = this._dbContext.PreOrders.Where(x => (int)x.State != 2 && x.ReservedAt >= reportPreOrderPerTimeQuery.From && x.ReservedAt <= reportPreOrderPerTimeQuery.To);
            switch (reportPreOrderPerTimeQuery.Interval)
            {
                case PreOrderTimeInterval.Month:
                    {
                        var orderPerDaysGroup = query.GroupBy(x => new { x.ReservedAt.Month, x.ReservedAt.Year });
                        var ordersPerDays = await orderPerDaysGroup.Select(t => new { t.Key.Month, t.Key.Year, Count = t.Count(), Total = t.Sum(u => u.Total) })
                        .OrderByDescending(u => u.Year).ThenByDescending(u => u.Month)
                        .Skip((reportPreOrderPerTimeQuery.Page - 1) * reportPreOrderPerTimeQuery.PageSize).Take(reportPreOrderPerTimeQuery.PageSize)
                        .Select(t => new ReportOrderPerDay { Date = $"{t.Month}/{t.Year}", Count = t.Count, Total = t.Total })
                        .ToListAsync();
                        var items = new PaginationObjectWithTotal<ReportOrderPerDay>
                        {
                            CurrentPage = reportPreOrderPerTimeQuery.Page,
                            PageSize = reportPreOrderPerTimeQuery.PageSize,
                            Total = await orderPerDaysGroup.CountAsync(),
                            Data = ordersPerDays,
                            Sum = ordersPerDays.Sum(x => x.Total)
                        };
                        return items;
                    }
                case PreOrderTimeInterval.Year:
                    {
                        var orderPerDaysGroup = query.GroupBy(x => x.ReservedAt.Year);
                        // The Year branch applies no Skip or Take, so every year in the range is
                        // returned. Page and PageSize are only copied into the result.
                        var ordersPerDays = await orderPerDaysGroup.Select(t => new ReportOrderPerDay { Date = t.Key.ToString(), Count = t.Count(), Total = t.Sum(u => u.Total) })
                        .OrderByDescending(u => u.Date)
                        .ToListAsync();
                        var items = new PaginationObjectWithTotal<ReportOrderPerDay>
                        {
                            CurrentPage = reportPreOrderPerTimeQuery.Page,
                            PageSize = reportPreOrderPerTimeQuery.PageSize,
                            Total = await orderPerDaysGroup.CountAsync(),
                            Data = ordersPerDays,
                            Sum = ordersPerDays.Sum(x => x.Total)
                        };
                        return items;
                    }
                default:
                    {
                        var orderPerDaysGroup = query.GroupBy(x => x.ReservedAt.Date);
                        var ordersPerDays = await orderPerDaysGroup.Select(t => new ReportOrderPerDay { Date = t.Key.ToString("yyyy-MM-dd"), Count = t.Count(), Total = t.Sum(u => u.Total) })
                            .OrderByDescending(u => u.Date)
                            .Skip((reportPreOrderPerTimeQuery.Page - 1) * reportPreOrderPerTimeQuery.PageSize).Take(reportPreOrderPerTimeQuery.PageSize)
                            .ToListAsync();
                        var items = new PaginationObjectWithTotal<ReportOrderPerDay>
                        {
                            CurrentPage = reportPreOrderPerTimeQuery.Page,
                            PageSize = reportPreOrderPerTimeQuery.PageSize,
                            Total = await orderPerDaysGroup.CountAsync(),
                            Data = ordersPerDays,
                            Sum = ordersPerDays.Sum(x => x.Total)
                        };
                        return items;
                    }

            }
        }
#endif

        public async Task<PreOrderOverallDto> GeneratePreOrderOverall(ReportPreOrderQuery reportPreOrderQuery)
        {
            var query = this._dbContext.PreOrders
                .Where(x => x.ReservedAt >= reportPreOrderQuery.From && x.ReservedAt <= reportPreOrderQuery.To).Where(x => x.State != PreOrderState.Canceled);
        
            // Items are grouped by product id and title together. Price is the plain average of
            // the item rows, not weighted by Count.
            var products = await query.SelectMany(t => t.PreOrderItems).GroupBy(t => new {t.ProductId, t.Product.Title}).Select(t => new PreOrderProductPrintDto {
                Title = t.Key.Title,
                ProductId = t.Key.ProductId,
                Price = t.Average(t =>t.Price),
                Quantity = t.Sum(f => f.Count),
                Total = t.Sum(f => f.Total)
            }).ToListAsync();
            // Only prepayments that pass OnlyPayed are summed, grouped per payment method with its
            // title and type.
            var prePayments = await query.SelectMany(t => t.PrePayments).OnlyPayed().GroupBy(t => new
            {
                t.PaymentMethodId,
                t.PaymentMethod.Title,
                t.PaymentMethod.Type,
            }).Select(t => new ReportByPaymentMethod(
                t.Key.PaymentMethodId,
                t.Key.Title,
                t.Key.Type,
                t.Sum(f => f.PaymentAmount)
            )).ToListAsync();

            var items = new PreOrderOverallDto
            {
                Total = await query.SumAsync(t => t.Total),
                PreOrdersCount = await query.CountAsync(),
                PrePayments = prePayments,
                Products = products
            };
            return items;
        }
    }
}
