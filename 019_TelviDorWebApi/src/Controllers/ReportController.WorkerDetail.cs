using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Extensions;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;

namespace TelviDor.WebApi.Controllers
{
    public partial class ReportController : BaseController
    {
        [HttpGet("worker/{workerId}/detail")]
        public async Task<IActionResult> WorkerReports([FromQuery] WorkerReportQuery request, int workerId)
        {
            var query = WorkerItems(request, workerId);
            
            // GaveTotal is the waiter's share computed in the query: Total 1500 at WorkerPercent
            // 10 gives 150. The 100M literal keeps the division decimal, so fractions are not
            // truncated.
            var data = await query
                .Select(x => new WorkerReportDetailModel
                {
                    WorkerPercent = x.WorkerPercent,
                    Count = x.Count,
                    Date = x.Created,
                    Total = x.Total,
                    OrderType = x.Order.OrderType,
                    Price = x.Price,
                    ProductTitle = x.Product!.Title,
                    GaveTotal = x.Total * x.WorkerPercent / 100M,
                })
                .ToListAsync();

            return Ok(data);
        }

        /// <summary>
        /// The worker's items of the detail report above, one row per product.
        /// </summary>
        [HttpGet("worker/{workerId}/grouped")]
        public Task<List<WorkerDetailGroupedDto>> WorkerReportsGrouped([FromQuery] WorkerReportQuery request, int workerId)
            => WorkerItems(request, workerId)
                .GroupBy(x => new { x.ProductId, x.Product.Title, x.Product.ProductCategoryId, Category = x.Product.ProductCategory.Title })
                .Select(x => new WorkerDetailGroupedDto
                {
                    ProductId = x.Key.ProductId, ProductTitle = x.Key.Title, CategoryId = x.Key.ProductCategoryId, CategoryTitle = x.Key.Category,
                    Count = x.Sum(t => t.Count), Total = x.Sum(t => t.Total), AveragePrice = x.Average(t => t.Price)
                })
                .ToListAsync();

        private IQueryable<OrderItem> WorkerItems(WorkerReportQuery request, int workerId)
        {
            // A null category list becomes empty, and an empty list applies no category filter.
            request.C ??= new List<int>();
            // The flag is inverted here, so choosing to include excluded items relaxes the
            // OnlyPayed filter on UseInServicePercentage.
            var mustInclude = !request.IncludeExcludedSP;
            var orderType = (OrderType)request.OrderType;
            // A missing or non-numeric shift number parses to 0, and 0 turns the shift filter off
            // rather than matching nothing.
            int.TryParse(request.ShiftNumber, out var shiftId);
            return _dbContext.OrderItems
                .Where(x => x.Order.Closed >= request.From && x.Order.Closed <= request.To)
                .Where(x=> !x.IsTakeAway)
                .Where(x => x.WorkerId == workerId)
                .OnlyPayed(mustInclude, x => x.UseInServicePercentage)
                .WhereIf(request.ExcludeTableWithoutServicePercentage, x=> x.Order.OrderType != 0 || x.Order.ServicePercentage > 0)
                .WhereIf(request.C.Any(),x=>request.C.Contains(x.Product.ProductCategoryId))
                .WhereIf(request.ProductGroupId > 0, x => x.Order.ProductGroupId == request.ProductGroupId)
                .WhereIf(request.OrderType >= 0, x => x.Order.OrderType == orderType)
                .WhereIf(shiftId > 0, x => x.Order.WorkerShiftId == shiftId)
                .WhereIf(request.OnlyFiskal, x => x.Order.SendedToTax || (x.Order.QuavonoOrder != null && x.Order.ExternalPaymentStatus == ExternalPaymentStatus.PaymentAccepted));
        }

#if false // other version (WorkerShift.Opened/CashDelta/SessionId/..., ReportShiftModel.Id/Opened); nothing calls it
        [NonAction]
        public async Task<PaginationObjectWithTotal<ReportShiftModel>> Shifts(DateTime from, DateTime to, bool ignorePagination, int currentPage, int pageSize)
        {
            // Both bounds go through AsMoscowTime before they are compared with Opened, and both
            // are inclusive.
            var query = _dbContext.WorkerShifts.AsNoTracking()
                .Where(x=>x.Opened >= from.AsMoscowTime() && x.Opened <= to.AsMoscowTime())
                .Select(x => new ReportShiftModel()
                {
                    Id = x.Id,
                    Opened = x.Opened,
                    Closed = x.Closed,
                    CashDelta = x.CashDelta,
                    Deleted = x.Deleted,
                    WorkerId = x.WorkerId,
                    CashBalance = x.CashBalance,
                    UseForAuth = x.UseForAuth,
                    SessionId = x.SessionId,
                    ShiftNumber = x.ShiftNumber,
                    Start = x.Start,
                    End = x.End,
                    Duration = x.Duration.GetValueOrDefault(),
                    IsOpen = x.IsOpen
                });

            // The total is counted over the full date range before paging, so it stays the same
            // whichever page is returned.
            var count = await query.CountAsync();

            // currentPage is zero-based: page 2 with pageSize 20 skips 40 rows. No ordering is
            // applied, so the rows on each page depend on the order the database returns.
            var data = ignorePagination
                ? await query.ToListAsync()
                : await query.Skip(currentPage * pageSize).Take(pageSize).ToListAsync();

            return new PaginationObjectWithTotal<ReportShiftModel>
            {
                Rows = data,
                Total = count
            };
        }
#endif
    }
}
