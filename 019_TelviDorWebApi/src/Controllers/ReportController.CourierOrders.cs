/*
 * Builds a courier report for orders closed between from and to: one page of External orders shown
 * as ReportCourierModel rows, plus sums, counts and an average delivery time. All three queries
 * filter on the same closing-date range. query holds paid External orders, query1 holds paid
 * Deliver orders whose ExternalOrder state is not None, and query2 feeds the rows without the paid
 * filter. The optional filters narrow these queries before any database call runs. The row count
 * and the page are read first, then the totals come from the two paid queries.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Controllers
{
    public partial class ReportController : BaseController
    {
        /// <summary>
        /// NonAction keeps MVC from routing this public method as an endpoint, so it can only be
        /// called from code.
        /// </summary>
        [NonAction]
        public async Task<PaginationCourierObject<ReportCourierModel>> GetReportCourierOrders(DateTime from,
            DateTime to, int courierId, int workerId, int pageSize, int currentPage, int skip)
        {
            var query = _dbContext.Orders.Where(x => x.Closed >= from && x.Closed <= to)
                .Where(x => x.OrderType == OrderType.External).OnlyPayed();
            var query1 = _dbContext.Orders.Where(x => x.Closed >= from && x.Closed <= to).Where(x => x.ExternalOrder != ExternalOrderState.None)
                .Where(x => x.OrderType == OrderType.Deliver).OnlyPayed();
            var query2 = _dbContext.Orders.Where(x => x.Closed >= from && x.Closed <= to).Where(x => x.OrderType == OrderType.External);
            // IsCallCenter is always true here. Payed is true when the order has a worker shift.
            // WorkerFIO is the name of the worker who closed the order, found by a lookup inside
            // the projection.
            var dto = query2.Select(x => new ReportCourierModel()
            {
                Canceled = x.IsCanceled,
                OrderType = x.OrderType,
                Closed = x.Closed,
                Created = x.Created,
                DeliverEnd = x.DeliverEnd,
                DeliverStart = x.DeliverStart,
                IsCallCenter = true,
                OrderId = x.Id,
                OrderNumber = x.OrderNumber,
                Payed = x.WorkerShiftId.HasValue,
                Total = x.Total,
                CourierId = x.CourierId,
                CourierName = x.Courier.Name,
                WorkerClosedId = x.WorkerCloseId,
                WorkerFIO = _dbContext.Workers.FirstOrDefault(z=>z.Id==x.WorkerCloseId).Name,
                HasLocation = x.CustomerAddress.Location != null,
                DeliverPrice = x.DeliverPrice
            });

            // A zero id means no filter. The courier filter never touches query1, so take-away
            // totals cover every courier.
            if (courierId != 0)
            {
                query = query.Where(x => x.CourierId == courierId);
                dto = dto.Where(x=>x.CourierId==courierId);
            }
            if (workerId != 0)
            {
                query = query.Where(x => x.WorkerCloseId == workerId);
                dto = dto.Where(x=>x.WorkerClosedId==workerId);
                query1 = query1.Where(x => x.WorkerCloseId == workerId);
            }
            
            // Counted before paging, so ItemsCount is the full filtered total and not the size of
            // the page.
            var itemsCount = await dto.CountAsync();

            // A non-zero skip wins over page math; otherwise currentPage 3 with pageSize 20 skips
            // 40 rows.
            if (skip != 0)
            {
                dto = dto.OrderByDescending(x => x.Created).Skip(skip);
            }
            else
                dto = dto.OrderByDescending(x => x.Created).Skip((currentPage - 1) * pageSize);

            var list = await dto.Take(pageSize).AsNoTracking().ToListAsync();

            // Orders whose start or end still equals DateTime.MinValue are left out, so unset
            // times do not skew the average; the durations are averaged in memory.
            var reportAsync = query.Where(x=>x.DeliverStart!=DateTime.MinValue && x.DeliverEnd!=DateTime.MinValue)
                .Select(x => (x.DeliverEnd - x.DeliverStart).TotalSeconds);
            var secondReport = await reportAsync.ToListAsync();
            var sumDelivery = await query.SumAsync(x => x.Total);
            var sumTake = await query1.SumAsync(x => x.Total);

            // With no timed orders, AverageTime falls back to zero instead of averaging an empty
            // list.
            var result = new PaginationCourierObject<ReportCourierModel>
            {
                Items = list,
                Total = sumDelivery + sumTake,
                AverageTime = TimeSpan.FromSeconds(secondReport.Any() ? secondReport.Average(x => x) : 0),
                TotalTakeAway = sumTake,
                TotalDeliver = sumDelivery,
                ItemsCount = itemsCount
            };

            // These counts and the delivery price come from the paid queries, not from the paged
            // rows.
            result.DeliverOrdersCount = await query.CountAsync();
            result.TakeAwayOrdersCount = await query1.CountAsync();
            result.DeliveryPrice = await query.SumAsync(x => x.DeliverPrice);
            return result;
        }
    }
}
