/*
 * Builds a per-worker earnings report for orders closed within an inclusive date range.
 * Non-take-away order items that pass OnlyPayed and the request's filters are grouped by the
 * item's worker to give item totals and percentage-based salary. Waiters among them also get
 * table-order figures from a second query. Staff who appear on orders only as creator, closer or
 * waiter, and never as an item worker, are added from an order-level query, so no worker id lands
 * in both lists. Take-away items are summed separately into one amount returned with the rows.
 */
using TelviDor.Domain.Enumerations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Helpers;
using TelviDor.Shared.Models;
using Microsoft.EntityFrameworkCore;

namespace Telvidor.Application.Services
{
    public partial class ReportService : Telvidor.Application.Contract.Services.IReportService
    {
        public async Task<WorkerReportModelData> GenerateWorkerReport(WorkerReportQuery request)
        {

            var from = request.From;
            var to = request.To;
            // A null category list is replaced by an empty one on the request itself, so the later
            // Any() checks mean "no category filter" instead of throwing.
            if (request.C == null)
                request.C = new List<int>();
            // IncludeExcludedSP turns the service-percentage filter off. When it is false, only
            // items marked UseInServicePercentage count toward the item totals.
            var onlyServicePercentageProducts = !request.IncludeExcludedSP;
            var orderType = (TelviDor.Domain.Entities.OrderType)request.OrderType;
            // A missing or non-numeric shift number leaves shiftId at 0, which disables the shift
            // filter below. A negative OrderType likewise disables the order-type filter.
            Int32.TryParse(request.ShiftNumber, out var shiftId);
            // This query is only composed here and not run. It executes twice below, once for
            // worker ids and once for the salary rows, so both see the same filters. The fiscal
            // filter keeps orders sent to tax, Quavono orders whose external payment is Paid, or
            // any order with a QR payment.
            var allOrderItems =
                _dbContext.OrderItems
                    .Where(x => x.Order.Closed >= from && x.Order.Closed <= to)
                    .OnlyPayed()
                    .WhereIf(request.C.Any(),
                        x => request.C.Contains(x.Product.ProductCategoryId))
                    .WhereIf(request.ProductGroupId > 0,
                        x => x.Order.ProductGroupId == (int?)request.ProductGroupId)
                    .WhereIf(request.OrderType >= 0,
                        x => (int)x.Order.OrderType == (int)orderType)
                    .WhereIf(shiftId > 0,
                        x => x.Order.WorkerShiftId == shiftId)
                    .WhereIf(request.OnlyFiskal,
                        x => x.Order.SendedToTax ||
                             (x.Order.QuavonoOrder != null &&
                              x.Order.ExternalPaymentStatus == ExternalPaymentStatus.Paid) ||
                             (x.Order.QRPaymentOrder != null))
                    .Where(t => t.IsTakeAway == false)
                    .WhereIf(onlyServicePercentageProducts,
                        x => x.UseInServicePercentage)
                    ;

            // Repeats the item filters but keeps only take-away items and skips the
            // service-percentage filter, summing their Total into one figure for the whole report.
            var orderItemsTakeAwayAmount = await _dbContext.OrderItems
                .Where(x => x.Order.Closed >= from && x.Order.Closed <= to)
                .OnlyPayed()
                .WhereIf(request.C.Any(),
                    x => request.C.Contains(x.Product.ProductCategoryId))
                .WhereIf(request.ProductGroupId > 0,
                    x => x.Order.ProductGroupId == (int?)request.ProductGroupId)
                .WhereIf(request.OrderType >= 0,
                    x => (int)x.Order.OrderType == (int)orderType)
                .WhereIf(shiftId > 0,
                    x => x.Order.WorkerShiftId == shiftId)
                .WhereIf(request.OnlyFiskal,
                    x => x.Order.SendedToTax ||
                         (x.Order.QuavonoOrder != null &&
                          x.Order.ExternalPaymentStatus == ExternalPaymentStatus.Paid) ||
                         (x.Order.QRPaymentOrder != null))
                .Where(t => t.IsTakeAway == true)
                .SumAsync(t => t.Total);

            // These distinct item worker ids decide which staff are reported from items and which
            // are left for the order-level pass.
            var workerIds =
                await allOrderItems.Where(x => x.WorkerId.HasValue)
                    .Select(x => x.WorkerId.Value).Distinct().ToListAsync();

            IEnumerable<int> workerIdsFromItems = workerIds;
            // These are staff linked to an order as creator, closer or waiter in the period who
            // never appear as an item worker. This query checks only the date range and
            // cancellation, not the payment or other filters. A null id is dropped here.
            var extraWorkerIds =
                (await _dbContext.Orders
                    .Where(x => x.Closed >= from && x.Closed <= to)
                    .Where(x => x.IsCanceled == false)
                    .Select(x => new
                    {
                        WorkerCreateId = x.WorkerCreateId,
                        WorkerCloseId = x.WorkerCloseId,
                        WaiterId = x.WaiterId
                    })
                .ToListAsync())
                .SelectMany(x => new[] { x.WorkerCreateId, x.WorkerCloseId, x.WaiterId })
                .Where(extId =>
                    extId.HasValue && !workerIdsFromItems.Contains(extId.Value)).Select(x => x.Value)
                .Distinct().ToList();
            // Worker types for the extra staff are loaded up front because the order-level rows
            // carry only ids and names. Ids with no Worker row fall back to the enum default at
            // the end.
            var extraWorkerTypes = await _dbContext.Workers
                .Where(w => extraWorkerIds.Contains(w.Id))
                .ToDictionaryAsync(w => w.Id, w => w.WorkerType);

            // Materialized once, so the grouping and the waiter id list below run in memory.
            var workerSalary = await allOrderItems
                .Where(x => x.WorkerId.HasValue)
                .Select(x => new
                {
                    WorkerId = x.WorkerId,
                    Name = x.Worker.Name,
                    WorkerType = x.Worker.WorkerType,
                    Total = x.Total,
                    WorkerPercent = x.WorkerPercent,
                    OrderId = x.OrderId,
                    OrderTotal = x.Order.Total,
                    WorkerCreatedPercent = x.Order.WorkerCreatedPercent,
                    WorkerClosedPercent = x.Order.WorkerClosedPercent,
                })
                .ToListAsync();

            // Each item's salary is rounded to two places before summing, with Math.Round's
            // default midpoint-to-even rule: an item of 123.45 at 10% gives 12.345, which adds
            // 12.34. The created and completed totals apply the order's creator and closer
            // percentages, unrounded, to every item of this worker, whether or not this worker
            // created or closed that order.
            var model1 = (from x in workerSalary
                          group x by new { x.WorkerId, x.Name, x.WorkerType }
                into g
                          select new WorkerReportModel()
                          {
                              WorkerId = g.Key.WorkerId,
                              FIO = g.Key.Name,
                              Salary = g.Sum(x => Math.Round(x.Total * x.WorkerPercent / 100m, 2)),
                              OrderItemTotal = g.Sum(x => Math.Round(x.Total, 2)),
                              TotalFromCompletedOrder = g.Sum(x => x.Total * x.WorkerClosedPercent / 100m),
                              TotalFromCreatedOrder = g.Sum(x => x.Total * x.WorkerCreatedPercent / 100m),
                              WorkerType = g.Key.WorkerType
                          }
            ).ToList();
            // The ids are nullable but never null here, because workerSalary kept only items with
            // a worker.
            var workersIdLit = workerSalary.Select(x => x.WorkerId).Distinct().ToArray();

            // Waiter figures come from whole table orders. This query applies the date range,
            // OnlyPayed and, optionally, a positive service percentage, but not the category,
            // group, shift or fiscal filters. It sums Price * Count rather than item Total.
            var waiterOrders = await _dbContext.Orders
                .Where(x => x.Closed >= from && x.Closed <= to)
                .OnlyPayed()
                .Where(x => x.WaiterId.HasValue && workersIdLit.Contains(x.WaiterId.Value))
                .Where(x => x.OrderType == OrderType.Table)
                .WhereIf(request.ExcludeTableWithoutServicePercentage,
                    x => x.ServicePercentage > 0)
                .Select(x => new
                {
                    WaiterId = x.WaiterId,
                    WaiterName = x.Waiter.Name,
                    FilterOrderTotal = x.OrderItems.Where(f => f.IsTakeAway == false).Where(f => f.UseInServicePercentage)
                        .Sum(f => f.Price * f.Count),
                    OrderTotal = x.OrderItems.Where(f => f.IsTakeAway == false)
                        .Sum(f => f.Price * f.Count),
                    WaiterPercent = x.WaiterPercent

                }).ToListAsync();

            // Example: two orders with service-percentage subtotals of 100 and 50 at 10% give 10
            // and 5, each rounded to two places by MathHelper, so Salary is 15.
            var model2 = waiterOrders.GroupBy(x => new { x.WaiterId, x.WaiterName }).Select(x => new
            {
                WaiterId = x.Key.WaiterId,
                OrderTotal = x.Sum(t => MathHelper.RoundToDecimals(t.OrderTotal, 2)),
                Salary = x.Sum(t =>
                    MathHelper.RoundToDecimals(
                        (t.FilterOrderTotal * t.WaiterPercent / 100m), 2)),
            }).ToList();

            foreach (var item in model1)
            {
                // Workers with no group in model2, or whose type is not Waiter, keep OrdersTotal
                // and TotalWaiter unset.
                var waiter = model2.FirstOrDefault(t => t.WaiterId == item.WorkerId);
                if (waiter != null && item.WorkerType == WorkerType.Waiter)
                {
                    item.OrdersTotal = waiter.OrderTotal;
                    item.TotalWaiter = waiter.Salary;
                }
            }

            // This is the order-level counterpart of the item filters. The category filter holds
            // when any item of the order is in a listed category, yet the totals below include all
            // non-take-away items. Unlike extraWorkerIds, this query applies OnlyPayed and the
            // request filters, so an extra id whose orders all fail them produces no row.
            var missingWorkerInModel = await _dbContext.Orders
                .Where(x => x.Closed >= from && x.Closed <= to)
                .OnlyPayed()
                .WhereIf(request.C.Any(),
                    x => x.OrderItems.Any(oi => request.C.Contains(oi.Product.ProductCategoryId)))
                .WhereIf(request.ProductGroupId > 0,
                    x => x.ProductGroupId == (int?)request.ProductGroupId)
                .WhereIf(request.OrderType >= 0,
                    x => (int)x.OrderType == (int)orderType)
                .WhereIf(shiftId > 0,
                    x => x.WorkerShiftId == shiftId)
                .WhereIf(request.OnlyFiskal,
                    x => x.SendedToTax ||
                         (x.QuavonoOrder != null &&
                          x.ExternalPaymentStatus == ExternalPaymentStatus.Paid) ||
                         (x.QRPaymentOrder != null))
                .Where(x => x.WorkerCreateId.HasValue || x.WorkerCloseId.HasValue || x.WaiterId.HasValue)
                .Select(x => new
                {
                    WorkerCreateId = x.WorkerCreateId,
                    WorkerCloseId = x.WorkerCloseId,
                    WorkerCreatedPercent = x.WorkerCreatedPercent,
                    WorkerClosedPercent = x.WorkerClosedPercent,
                    WaiterId = x.WaiterId,
                    WaiterPercent = x.WaiterPercent,
                    Total = x.OrderItems.Where(f => f.IsTakeAway == false).Sum(f => f.Total),
                    TotalOnlySPItem = x.OrderItems.Where(f => f.IsTakeAway == false && f.UseInServicePercentage).Sum(f => f.Total),
                    WorkerClosedName = _dbContext.Workers.Where(w=>w.Id == x.WorkerCloseId).Select(f=>f.Name).FirstOrDefault(),
                    WorkerCreatedName = _dbContext.Workers.Where(w=>w.Id == x.WorkerCreateId).Select(f=>f.Name).FirstOrDefault(),
                    WaiterName = _dbContext.Workers.Where(w=>w.Id == x.WaiterId).Select(f=>f.Name).FirstOrDefault()
                })
                .ToListAsync();
            // Each order fans out into three rows, one per role: Type 0 creator, 1 closer, 2
            // waiter, each assigning only its own role's percentage. Rows are kept only for ids in
            // extraWorkerIds. Salary multiplies the service-percentage subtotal by the role's
            // percentage: an order with subtotal 200 where the worker was creator at 5% and waiter
            // at 10% adds 10 + 20 = 30. The completed and created totals use the full
            // non-take-away total, and only closer and creator rows, respectively, assign those
            // percentages.
            var missingWorkerInModel2 = missingWorkerInModel.SelectMany(x =>
            {
                return (new WorkerMissing[] {
                    new WorkerMissing
                    {
                            WorkerId = x.WorkerCreateId,
                            WorkerCreatedPercent = x.WorkerCreatedPercent,
                            OrderTotal = x.Total,
                            OrderTotalOnlyWithServicePercentageItems = x.TotalOnlySPItem,
                            Type = 0,
                            WorkerName = x.WorkerCreatedName
                    },
                    new WorkerMissing {
                            WorkerId =  x.WorkerCloseId,
                            WorkerClosedPercent = x.WorkerClosedPercent,
                            OrderTotal = x.Total,
                            OrderTotalOnlyWithServicePercentageItems = x.TotalOnlySPItem,
                            Type = 1,
                            WorkerName = x.WorkerClosedName
                    },
                    new WorkerMissing {
                            WorkerId = x.WaiterId,
                            OrderTotal = x.Total,
                            OrderTotalOnlyWithServicePercentageItems = x.TotalOnlySPItem,
                            Type = 2,
                            WorkerName = x.WaiterName,
                            WaiterPercent = x.WaiterPercent
                    }
                });
            }).Where(x => x.WorkerId.HasValue).Where(x => extraWorkerIds.Contains(x.WorkerId.Value)).ToList().GroupBy(x => new { WorkerId = x.WorkerId.Value, x.WorkerName }).Select(g => new WorkerReportModel
            {
                WorkerId = g.Key.WorkerId,
                FIO = g.Key.WorkerName,
                Salary = g.Sum(x => x.OrderTotalOnlyWithServicePercentageItems * (
                    x.Type == 0 ? x.WorkerCreatedPercent :
                    (x.Type == 1 ? x.WorkerClosedPercent :
                    x.WaiterPercent)
                ) / 100m),
                OrderItemTotal = g.Sum(x => x.OrderTotalOnlyWithServicePercentageItems),
                TotalFromCompletedOrder = g.Sum(x => x.OrderTotal * x.WorkerClosedPercent / 100m),
                TotalFromCreatedOrder = g.Sum(x => x.OrderTotal * x.WorkerCreatedPercent / 100m),
                WorkerType = extraWorkerTypes.GetValueOrDefault(g.Key.WorkerId)
            }).ToList();
            // The two lists cannot share a worker id, since the extra ids exclude every item
            // worker. Items is a lazy concatenation of two lists that are already materialized.
            return new WorkerReportModelData
            {
                Items = model1.Concat(missingWorkerInModel2),
                OrderItemsTableTakeAwayAmount = orderItemsTakeAwayAmount
            };
        }
    }
}
