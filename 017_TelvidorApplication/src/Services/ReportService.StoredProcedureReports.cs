/*
 * Builds two report results: an ABCXYZ product list and per-worker payout totals. The ABCXYZ path
 * first makes a stored-procedure call keyed on the request's start date. It may then rewrite the
 * abcxyz table through raw SQL on a Dapper connection, and finally reads the session's ABCXYZ rows
 * through EF Core and sums them per Id. The worker path filters closed order items into one shared
 * query and picks a shift. It then merges stored WorkerReports rows with waiter rows whose ids
 * appear in PostExtras, and computes percent payouts per worker. Where closed items give a waiter
 * total for a worker, that total replaces the grouped one.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using Dapper;
using Microsoft.EntityFrameworkCore;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;

namespace Telvidor.Application.Services
{
    public partial class ReportService : IReportService
    {
        #region ConvertToVm

        public async Task<IEnumerable<ABCXYZResult>> ReportABCXYZAsync(ABCXYZQuery request)
        {
            // Runs the stored-procedure call for the start date before abcxyz or ABCXYZ is
            // touched; the EF query below selects rows by the ticks of that same date.
            await _context.LoadStoredProcedures().ReportABCXYZAsync(request.From);
            using IDbConnection connection = new DbConnection(_dbConnectionFactory);
            // Column definitions for a temp table, one per hidden field present in HideFields;
            // hiding ProductName and SalesRevenue, for example, yields two definitions joined as
            // "ProductName varchar(60),SalesRevenue numeric(20,2)".
            IList<string> fields = new List<string>();
            if (request.HideFields.Contains((int)ReportABCXYZField.MenuGroup))
                fields.Add("MenuGroup varchar(60)");
            if (request.HideFields.Contains((int)ReportABCXYZField.ProductName))
                fields.Add("ProductName varchar(60)");
            if (request.HideFields.Contains((int)ReportABCXYZField.FoodcostPerOne))
                fields.Add("FoodcostPerOne numeric(20,2)");
            if (request.HideFields.Contains((int)ReportABCXYZField.SalesRevenue))
                fields.Add("SalesRevenue numeric(20,2)");
            if (request.HideFields.Contains((int)ReportABCXYZField.CountProduct))
                fields.Add("CountProduct numeric(20,2)");

            // With no hidden field the SQL block is skipped and abcxyz is read as it stands.
            if (fields.Any())
            {
                string parameters = String.Join(',', fields);
                // Drops any leftover temp table of that name, because CREATE TEMP TABLE below
                // fails in PostgreSQL if one already exists in the session.
                string sql = $"DROP TABLE IF EXISTS \"ABCXYZ\"";

                await connection.ExecuteScalarAsync(sql);

                // The temp table gets Id plus the hidden-field columns, but only Id is copied into
                // it, so those extra columns stay null.
                sql = $"CREATE TEMP TABLE \"ABCXYZ\"(\"Id\" int, {parameters}); insert into  \"ABCXYZ\" select \"Id\" from abcxyz";
                await connection.ExecuteScalarAsync(sql);

                // Empties abcxyz; the next step refills it from the temp table.
                sql = $"DELETE FROM abcxyz";
                await connection.ExecuteScalarAsync(sql);

                // Reinserted rows carry only Id, so every other abcxyz column takes its default,
                // which is null unless the table defines one.
                sql = $"INSERT INTO abcxyz (\"Id\") select \"Id\" from \"ABCXYZ\"";
                await connection.ExecuteScalarAsync(sql);

                // Removes the temp table so a later call on the same session can create it again.
                sql = $"DROP TABLE \"ABCXYZ\"";
                await connection.ExecuteScalarAsync(sql);
            }

            // Keeps rows whose SessionId equals request.From.Ticks, then narrows them by each id
            // list through ApplyFilterByField. Food cost is computed only for rows with
            // ProductTotalId -1000: Price 200 and ProductCost 35 give 200 × 0.35 = 70, while other
            // rows give 0 and a null Price. Per Id, names, status, times and order id come from
            // the first row. Revenue, count, food cost, price and discount are summed, with null
            // revenue and count sums turned into 0.
            return await _context.ABCXYZ.Where(x =>
                    x.SessionId == request.From.Ticks)
                .ApplyFilterByField(_context, nameof(ABCXYZResult.Id), request.CategoryIds, (ids, x) =>
                    x.MenuGroupId.In(ids))
                .ApplyFilterByField(_context, nameof(ABCXYZResult.Id), request.ProductIds, (ids, x) =>
                    x.ProductSizeId.In(ids))
                .ApplyFilterByField(_context, nameof(ABCXYZResult.Id), request.Employees, (ids, x) =>
                    x.WorkerId.In(ids))
                .ApplyFilterByField(_context, nameof(ABCXYZResult.Id), request.Waiters, (ids, x) =>
                    x.WaiterId.In(ids))
                .ApplyFilterByField(_context, nameof(ABCXYZResult.Id), request.Cashiers, (ids, x) =>
                    x.CashierId.In(ids))
                .Select(x => new
                {
                    x.Id,
                    ProductName = x.ProductName,
                    MenuGroupName = x.MenuGroupName,
                    WorkerName = x.FIO,
                    WaiterName = x.WaiterFio,
                    CashierName = x.CashierFio,
                    SalesRevenue = (decimal?)x.Price,
                    CountProduct = (decimal?)x.Quantity,
                    FoodcostPerOne = x.ProductTotalId == -1000 ? (x.Price ?? 0) * ((x.ProductCost ?? 0) / 100) : 0,
                    Price = x.ProductTotalId == -1000 ? x.Price : (decimal?)null,
                    Status = (int?)x.ProductTotalId,
                    ClosedTime = x.DayClose,
                    CreateTime = x.DateCreate,
                    OrderId = x.OrderId,
                    x.Discount
                })
                .GroupBy(x => new
                {
                    x.Id
                })
                .Select(x => new ABCXYZResult()
                {
                    Id = x.Key.Id,
                    ProductName = x.Select(x => x.ProductName).First(),
                    MenuGroupName = x.Select(x => x.MenuGroupName).First(),
                    WorkerName = x.Select(x => x.WorkerName).First(),
                    WaiterName = x.Select(x => x.WaiterName).First(),
                    CashierName = x.Select(x => x.CashierName).First(),
                    SalesRevenue = x.Select(x => x.SalesRevenue).Sum() ?? 0,
                    CountProduct = x.Select(x => x.CountProduct).Sum() ?? 0,
                    FoodcostPerOne = x.Select(x => x.FoodcostPerOne).Sum().RoundUp(2),
                    Price = x.Select(x => x.Price).Sum(),
                    Status = x.Select(x => x.Status).First(),
                    ClosedTime = x.Select(x => x.ClosedTime).First(),
                    CreateTime = x.Select(x => x.CreateTime).First(),
                    OrderId = x.Select(x => x.OrderId).First(),
                    Discount = x.Select(x => x.Discount).Sum()
                }).ToListAsync();
        }


        /// <summary>
        /// Every query below starts from the shared items query, so any filter added to it reaches
        /// all of them.
        /// </summary>
        public async Task<WorkerReportModelData> WorkerReportAsync(WorkerReportQuery request)
        {
            var from = request.From;
            var to = request.To;

            // Closed order items whose order closed between from and to, further filtered by
            // ApplyFilter with the FilterDishModifier values joined into a comma list; values 1
            // and 3, for example, give "1,3".
            var items = _context.OrderItems
                .Where(x => x.Order.IsClosed)
                .WhereDateBetween(from, to, x => x.Order.CloseTime)
                .ApplyFilter(request, String.Join(',', request.FilterDishModifier.Select(x => (int)x)));

            var orderType = request.OrderType == OrderType.delivery ? OrderType.delivery : request.OrderType == OrderType.takeAway ? OrderType.takeAway : OrderType.DineIn;
            // Uses the requested shift; otherwise the latest-opened shift whose ReportCloseDate is
            // still DateTimeOffset.MinValue; otherwise 0 when there is none.
            var shiftId = request.ShiftId != 0 ? request.ShiftId : _context.Shifts.Where(x => x.ReportCloseDate == DateTimeOffset.MinValue).OrderBy(x => x.OpenDate).LastOrDefault()?.Id ?? 0;

            // Station filtering applies only when station ids are given; a null or empty list
            // keeps all items.
            items = request.StationIds?.Count > 0 ? items.ByStations(request.StationIds, _context) : items;

            // Takes each item's WorkerId, falling back to WaiterId when WorkerId is null; Union
            // removes duplicate ids.
            var workerIdsFromItems = await items.Where(x => x.WorkerId != null).Select(x => x.WorkerId.Value).Union(items.Where(x => x.WorkerId == null && x.WaiterId != null).Select(x => x.WaiterId.Value)).ToListAsync();
            var workersIdLit = workerIdsFromItems.Select(x => (int?)x).Distinct().ToArray();

            // Unless excluded service-percent items are requested, totals use FilterOrderTotal
            // instead of OrderTotal.
            bool onlyServicePercentageProducts = !request.IncludeExcludedSP;


            // Worker ids from PostExtras that either belong to the chosen shift or are
            // service-percent entries for a listed worker lying fully inside the window; these
            // decide which waiter rows join the totals below.
            List<int> extraWorkerIds = await _context.PostExtras
                    .Where(x => x.ShiftId == shiftId || (x.WorkerId.In(workersIdLit) && x.OperationType == PostExtraType.ServicePercent && x.StartTime >= from && x.EndTime <= to))
                    .Select(x => x.WorkerId.Value).Distinct().ToListAsync();

            // Loaded into memory, then grouped by waiter and worker name. Each group's payout is
            // the sum of total × WaiterPercent / 100, rounded to 2 places; 1000 at 10% and 500 at
            // 5%, for example, give 100 + 25 = 125.
            var data = (await items.Where(x => x.WorkerId.In(workersIdLit))
                         .Select(x => new { x.WaiterId, x.WorkerName, x.FilterOrderTotal, x.OrderTotal, x.WaiterPercent })
                         .ToListAsync()).GroupBy(x => new { x.WaiterId, x.WorkerName })
                         .Select(g => new
                         {
                             g.Key.WaiterId,

                             TotalWaiter = onlyServicePercentageProducts ? g.Sum(x => x.FilterOrderTotal) : g.Sum(x => x.OrderTotal),
                             WaiterPercentFromClosedOrder = Math.Round(g.Sum(x => (onlyServicePercentageProducts ? x.FilterOrderTotal : x.OrderTotal) * x.WaiterPercent / 100), 2)
                         }).ToList();

            // Stored report rows for the shift that start at or after from and either end by to or
            // have no end, copied into WorkerMissing so they can be concatenated with the waiter
            // rows below.
            var dataWorkerReports = (await _context.WorkerReports
                .ByShift(shiftId)
                .Where(x => x.StartDate >= from)
                .Where(x => x.EndDate <= to || x.EndDate == null)
                .AsNoTracking().Select(x => new
                {
                    x.WorkerId,
                    x.WorkerName,
                    x.WorkerType,
                    x.WorkerCreatedPercent,
                    x.WorkerClosedPercent,
                    x.OrderId,
                    x.WaiterPercent,
                    x.OrderTotal,
                    x.OrderTotalOnlyWithServicePercentageItems
                })
                .ToListAsync())
                .Select(x => new WorkerMissing()
                {
                    WorkerId = x.WorkerId,
                    WorkerName = x.WorkerName,
                    WorkerType = x.WorkerType,
                    WorkerCreatedPercent = x.WorkerCreatedPercent,
                    WorkerClosedPercent = x.WorkerClosedPercent,
                    OrderId = x.OrderId,
                    WaiterPercent = x.WaiterPercent,
                    OrderTotal = x.OrderTotal,
                    OrderTotalOnlyWithServicePercentageItems = x.OrderTotalOnlyWithServicePercentageItems
                })
                .ToList();

            // All filtered items are loaded once; extraWorkers is then derived from this list in
            // memory.
            var itemRows = await items.Select(x => new
            {
                x.WorkerId,
                x.WaiterId,
                x.WorkerCreatedPercent,
                x.WorkerClosedPercent,
                x.Order.WorkerCook,
                x.FilterOrderTotal,
                x.OrderTotal,
                x.WaiterPercent,
                x.WorkerName
            }).ToListAsync();

            // Each item with a waiter becomes a Waiter entry carrying its percents and both
            // totals, kept only if its waiter id came from PostExtras; the sequence is lazy and is
            // evaluated during grouping.
            var extraWorkers = itemRows.Where(x => x.WaiterId != null)
                .Select(x => new WorkerMissing()
                {
                    WorkerId = x.WaiterId,
                    WorkerName = x.WorkerName,
                    WorkerType = WorkerType.Waiter,
                    WorkerCreatedPercent = x.WorkerCreatedPercent,
                    WorkerClosedPercent = x.WorkerClosedPercent,
                    WaiterPercent = x.WaiterPercent,
                    OrderTotal = x.OrderTotal,
                    OrderTotalOnlyWithServicePercentageItems = x.FilterOrderTotal
                })
                .Where(x => extraWorkerIds.Contains(x.WorkerId.Value));

            // Grouping reads WorkerId.Value, so every entry must have a worker id. Created and
            // completed shares come from Courier and Stationary rows, the waiter share comes from
            // Waiter rows, and OrdersTotal also counts Cook rows. For example, a Courier row with
            // base 800 and WorkerCreatedPercent 5 adds 40 to TotalFromCreatedOrder.
            var workers = dataWorkerReports
                .Concat(extraWorkers)
                .GroupBy(x => new { x.WorkerId.Value, x.WorkerName })
                .Select(g => new WorkerReportModel()
                {
                    WorkerId = g.Key.Value,
                    FIO = g.Key.WorkerName,
                    TotalFromCreatedOrder = g.Where(x => x.WorkerType.In(WorkerType.Courier, WorkerType.Stationary))
                        .Sum(x => (!request.IncludeExcludedSP ? x.OrderTotalOnlyWithServicePercentageItems : x.OrderTotal) * x.WorkerCreatedPercent / 100m),
                    TotalFromCompletedOrder = g.Where(x => x.WorkerType.In(WorkerType.Courier, WorkerType.Stationary))
                        .Sum(x => (!request.IncludeExcludedSP ? x.OrderTotalOnlyWithServicePercentageItems : x.OrderTotal) * x.WorkerClosedPercent / 100m),
                    TotalWaiter = g.Where(x => x.WorkerType.In(WorkerType.Waiter))
                        .Sum(x => (!request.IncludeExcludedSP ? x.OrderTotalOnlyWithServicePercentageItems : x.OrderTotal) * x.WaiterPercent / 100m),
                    OrdersTotal = g.Where(x => x.WorkerType.In(WorkerType.Courier, WorkerType.Stationary, WorkerType.Cook))
                        .Sum(x => !request.IncludeExcludedSP ? x.OrderTotalOnlyWithServicePercentageItems : x.OrderTotal)
                }).ToList();

            // If the closed-item grouping has rows for this worker as waiter, their payouts are
            // summed across names and replace TotalWaiter; otherwise the grouped value stays.
            foreach (var item in workers)
            {
                var waiter = data.Where(t => t.WaiterId == item.WorkerId).ToList();
                if (waiter.Any())
                    item.TotalWaiter = waiter.Sum(t => t.WaiterPercentFromClosedOrder);
            }

            // Only the per-worker list is returned, under ExtraCashiersData.
            return new WorkerReportModelData()
            {
                ExtraCashiersData = workers
            };
        }
        #endregion
    }
}
