/*
 * Two POST endpoints filter order debt records by the same optional criteria: shift, creation date
 * range, worker, phone substring and order type. Each one starts from a no-tracking query and
 * narrows it one filter at a time. It then projects one page of rows, newest first, and runs
 * separate count and sum queries on the unpaged query, so the totals cover every match and not
 * just the page shown. The awaits in each initializer run these queries one after another on the
 * shared context.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.DTO;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Controllers
{
    public partial class ReportController : BaseController
    {
        [HttpPost, Route("GetOrders")]
        public async Task<PaginationTableOrderObject<ReportTableOrderModel>> GetReportGridOrders(
            [FromBody] ReportOrderDebtQuery requestQuery)
        {
            var ordersIQuerable = _dbContext.OrderDebts
                .AsNoTracking();
            
            // ShiftNumber arrives as text, so "12" filters to shift 12, while an empty or
            // non-numeric value skips this filter entirely.
            if(int.TryParse(requestQuery.ShiftNumber, out var shiftId))
                ordersIQuerable = ordersIQuerable.Where(t => t.Order.WorkerShiftId == shiftId);
            
            // Both bounds are inclusive, and setting IgnoreDate drops the range altogether.
            if(!requestQuery.IgnoreDate)
                ordersIQuerable = ordersIQuerable.Where(x =>
                    x.Created >= requestQuery.From &&
                    x.Created <= requestQuery.To);

            // A WorkerId of 0 means records from any worker.
            if (requestQuery.WorkerId != 0)
                ordersIQuerable =
                    ordersIQuerable.Where(x =>
                        x.WorkerId == requestQuery.WorkerId);
            
            // ILike gives a case-insensitive substring match, so "555" matches any customer phone
            // containing those digits.
            if (!string.IsNullOrWhiteSpace(requestQuery.PhoneNumber))
                ordersIQuerable =
                    ordersIQuerable.Where(x => EF.Functions.ILike(x.Customer.PhoneNumber,
                        $"%{requestQuery.PhoneNumber}%"));
            
            // An OrderType of -1 means any type; other values are cast straight to the enum.
            if (requestQuery.OrderType != -1)
            {
                var orderType = (OrderType) requestQuery.OrderType;
                ordersIQuerable = ordersIQuerable.Where(x => x.Order.OrderType == orderType);
            }

            // CurrentPage counts from 1: page 3 with PageSize 20 skips 40 rows and takes 20.
            // PayedTotal sums this debt's payments per row, and HasDebt is fixed to true because
            // every row comes from a debt record.
            var orders= ordersIQuerable
                .OrderByDescending(x => x.Created)
                .Select(x => new ReportTableOrderModel
                {
                    DebtTotal = x.Amount,
                    Created = x.Created,
                    HasDebt = true,
                    PayedTotal = x.PayedOrderDebts.Sum(x=>x.Amount),
                    OrderId = x.OrderId,
                    WorkerCreatedName = x.Worker.Name,
                    WorkerCreatedId = x.WorkerId
                })
                .Skip((requestQuery.CurrentPage - 1) * requestQuery.PageSize)
                .Take(requestQuery.PageSize)
                .AsNoTracking()
                .ToListAsync();

            // The list task has already started, but it is awaited first here, so the count and
            // sums run only after it finishes. Total adds the order's total once for each matching
            // debt record.
            var paginationOrder = new PaginationTableOrderObject<ReportTableOrderModel>
            {
                Items = await orders,
                ItemsCount = await ordersIQuerable.CountAsync(),
                TotalDebt = await ordersIQuerable.SumAsync(x=>x.Amount),
                Total = await ordersIQuerable.SumAsync(t=>t.Order.Total)
            };
            return paginationOrder;
        }

        /// <summary>
        /// Uses the same filter chain as GetOrders but returns one row per debt, with customer
        /// details, comment and paid status.
        /// </summary>
        [HttpPost, Route("GetDebt")]
        public async Task<PaginationDebtObject<ReportDebt>> GetReportGridDebt(
            [FromBody] ReportOrderDebtQuery requestQuery)
        {
            var debtsIQuerable = _dbContext.OrderDebts
                .AsNoTracking();

            if(int.TryParse(requestQuery.ShiftNumber, out var shiftId))
                debtsIQuerable = debtsIQuerable.Where(t => t.Order.WorkerShiftId == shiftId);
            
            if(!requestQuery.IgnoreDate)
                debtsIQuerable = debtsIQuerable.Where(x =>
                    x.Created >= requestQuery.From &&
                    x.Created <= requestQuery.To);

            if (requestQuery.WorkerId != 0)
                debtsIQuerable =
                    debtsIQuerable.Where(x =>
                        x.WorkerId == requestQuery.WorkerId);
            
            if (!string.IsNullOrWhiteSpace(requestQuery.PhoneNumber))
                debtsIQuerable =
                    debtsIQuerable.Where(x => EF.Functions.ILike(x.Customer.PhoneNumber,
                        $"%{requestQuery.PhoneNumber}%"));
            
            if (requestQuery.OrderType != -1)
            {
                var orderType = (OrderType) requestQuery.OrderType;
                debtsIQuerable = debtsIQuerable.Where(x => x.Order.OrderType == orderType);
            }

            // PayedDebtAmount is summed from this debt's payments in the database query, and
            // FullyPayed is copied from the stored flag rather than derived from that sum.
            var debt = debtsIQuerable
                .OrderByDescending(x => x.Created)
                .Select(x => new ReportDebt
                {
                    DebtAmount = x.Amount,
                    Created = x.Created,
                    CustomerName = x.Customer.FIO,
                    CustomerPhoneNumber = x.Customer.PhoneNumber,
                    Id = x.Id,
                    PayedDebtAmount = x.PayedOrderDebts.Sum(x=>x.Amount),
                    OrderId = x.OrderId,
                    WorkerName = x.Worker.Name,
                    WorkerId = x.WorkerId,
                    FullyPayed = x.FullyPaid,
                    Comment = x.Comment
                })
                .Skip((requestQuery.CurrentPage - 1) * requestQuery.PageSize)
                .Take(requestQuery.PageSize)
                .AsNoTracking()
                .ToListAsync();

            // TotalPayedDebt flattens the payments of every filtered debt, not only those on this
            // page, and adds their amounts.
            var paginationOrder = new PaginationDebtObject<ReportDebt>
            {
                Items = await debt,
                ItemsCount = await debtsIQuerable.CountAsync(),
                TotalDebt = await debtsIQuerable.SumAsync(x=>x.Amount),
                TotalPayedDebt = await debtsIQuerable.SelectMany(t=>t.PayedOrderDebts).SumAsync(x=>x.Amount)
            };
            return paginationOrder;
        }
    }
}
