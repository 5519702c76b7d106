/*
 * Builds a daily order report in which each report day starts at a configured time of day, not at
 * midnight. Paid orders closed in the range are grouped by day in the database. Payment, debt and
 * personal-order figures from the partial class's helper methods are merged in memory by matching
 * day keys. Open orders are added as a separate amount. The result also carries grand totals for
 * the whole range.
 */
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Infrastructure;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Telvidor.Application.Services
{
    public partial class ReportService : IReportService
    {
        public async Task<PaginationObjectWithTotal<ReportOrderPerDay>> GenerateOrderPerDays(DateTime from, DateTime to, int currentPage, int pageSize)
        {
            // If there is no settings row, FirstOrDefaultAsync yields TimeSpan.Zero, so report
            // days then start at midnight.
            TimeSpan shift = await _dbContext.ApplicationSetting.Select(t => t.DayTransitionInReports).FirstOrDefaultAsync();

            DateTime fromShifted = from.Date.Add(shift);
            // The upper bound is one tick before the next shifted day start because the filters
            // compare with <=. With a 6-hour shift, the range runs from 06:00 on the first day to
            // just before 06:00 on the day after the last.
            DateTime toShifted = to.Date.AddDays(1).Add(shift).AddTicks(-1);
            // The cast keeps only whole seconds of the shift.
            int shiftSeconds = (int)shift.TotalSeconds;

            // Subtracting the shift before truncating puts an order closed at 03:00 into the
            // previous day when the shift is 6 hours. Adding the shift back makes each key that
            // day's 06:00 start.
            var ordersQuery = _dbContext.Orders.OnlyPayed()
                .Where(x => x.Closed >= fromShifted && x.Closed <= toShifted)
                .GroupBy(x => PgSqlDbFunctionsExtensions.DateTrunc("day", x.Closed - TimeSpan.FromSeconds(shiftSeconds)))
                .Select(g => new ReportOrderPerDay
                {
                    Date = g.Key + TimeSpan.FromSeconds(shiftSeconds),
                    TotalOrdersCount = g.Count(),
                    TotalDeliverOrdersCount = g.Count(z => z.OrderType == OrderType.Deliver),
                    TotalHallOrdersCount = g.Count(z => z.OrderType == OrderType.Hall),
                    TotalTableOrdersCount = g.Count(z => z.OrderType == OrderType.Table),
                    TotalTakeAwayOrdersCount = g.Count(z => z.OrderType == OrderType.TakeAway),
                    DeliverPrice = g.Sum(z => z.DeliverPrice),
                    OrdersTotalAmount = g.Sum(z => z.Total)
                });

            // Orders whose Closed equals DateTime.MinValue count as open and are grouped by
            // Created, using the same shifted day keys.
            var openedOrders = await _dbContext.Orders.OnlyPayed().Where(x => x.Closed == DateTime.MinValue)
                .GroupBy(x => PgSqlDbFunctionsExtensions.DateTrunc("day", x.Created - TimeSpan.FromSeconds(shiftSeconds)))
                .Select(g => new { Date = g.Key + TimeSpan.FromSeconds(shiftSeconds), Total = g.Sum(t => t.Total) })
                .ToListAsync();

            var orders = await ordersQuery.OrderByDescending(x => x.Date).AsNoTracking().ToListAsync();

            var paymentsGrouped = await GetPaymentsGrouped(fromShifted, toShifted, shift);

            var debtsGrouped = await GetDebtsGrouped(fromShifted, toShifted, shift);

            var personalGrouped = await GetPersonalOrdersGrouped(fromShifted, toShifted, shift);

            // Collects the days that have payments, debts or personal orders, so that days without
            // closed orders still get a row.
            var days = paymentsGrouped.Select(t => t.ReportDay).Concat(debtsGrouped.Select(t => t.ReportDay)).Concat(personalGrouped.Select(t => t.ReportDay)).Distinct().ToArray();

            foreach (var day in days)
            {
                if (!orders.Any(t => t.Date == day)) orders.Add(new ReportOrderPerDay { Date = day });
            }

            foreach (var item in orders)
            {
                // Matching uses exact equality, so the helpers' ReportDay values must use the same
                // shifted day start as Date.
                var payments = paymentsGrouped.FirstOrDefault(x => x.ReportDay == item.Date);
                var debts = debtsGrouped.FirstOrDefault(x => x.ReportDay == item.Date);
                var personalOrder = personalGrouped.FirstOrDefault(x => x.ReportDay == item.Date);

                item.TotalCash = payments?.Cash ?? 0;
                item.TotalCard = payments?.Card ?? 0;
                // Personal-order totals are counted as cashless money for the day.
                item.TotalCashless = (payments?.Cashless ?? 0) + (personalOrder?.Total ?? 0);
                item.Total = item.TotalCash + item.TotalCard + item.TotalCashless;
                item.PayedDebtTotal = debts?.PayedDebt ?? 0;
                item.DebtTotal = debts?.Debt ?? 0;
            }

            foreach (var item in openedOrders)
            {
                // A day that has only open orders gets a new row with just OpenedOrdersAmount set.
                var res = orders.FirstOrDefault(t => t.Date == item.Date);
                if (res == null)
                {
                    res = new ReportOrderPerDay { Date = item.Date, OpenedOrdersAmount = item.Total };
                    orders.Add(res);
                }
                else
                    res.OpenedOrdersAmount = item.Total;
            }
            // Grand totals are summed from the helper groupings, not from the rows.
            var totalAmount = paymentsGrouped.Sum(x => x.Cash);
            var totalCardAmount = paymentsGrouped.Sum(x => x.Card);
            var totalCashlessAmount = paymentsGrouped.Sum(x => x.Cashless);
            var totalDebt = debtsGrouped.Sum(x => x.Debt);
            var totalPayedDebt = debtsGrouped.Sum(x => x.PayedDebt);
            var totalPersonalOrders = personalGrouped.Sum(x => x.Total);

            var result = new PaginationObjectWithTotal<ReportOrderPerDay>
            {
                ItemsCount = await ordersQuery.CountAsync(),
                Items = orders.OrderByDescending(t => t.Date).ToList(),
                TotalExternalAmount = totalCashlessAmount + totalPersonalOrders,
                TotalOrdersCount = await _dbContext.Orders.OnlyPayed().CountAsync(o => o.Created >= fromShifted && o.Created <= toShifted),
                TotalCard = totalCardAmount,
                TotalCash = totalAmount,
                Total = totalAmount + totalCardAmount + totalCashlessAmount + totalPersonalOrders,
                TotalDebt = totalDebt,
                TotalPayedDebt = totalPayedDebt
            };

            return result;
        }
    }
}
