/*
 * Builds a report of closed shifts in a date range, with per-shift order counts and payment sums,
 * all computed in the database from one projected query. The query is summed for the grand total,
 * then optionally ordered and paged for the returned items. An unpaged copy supplies the shift
 * count and the cash, card and order-count totals across every matching shift.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Controllers
{
    public partial class ReportController : BaseController
    {
        [HttpGet]
        public async Task<PaginationObjectWithTotal<ReportShiftModel>> GetShiftsReports(DateTime from, DateTime to, int currentPage = 1, int pageSize = 20, bool ignorePagination = false)
        {
            // Only closed shifts created in [from, to] are reported; a shift whose Closed date
            // equals DateTime.MinValue's date is treated as still open. Card and cash each add
            // settled debt payments of that method to the order payments; Total is the order
            // totals, which already hold the debts. Canceled orders count nowhere.
            var query = _dbContext.Shifts.Where(x => x.Created >= from && x.Created <= to).Where(x => x.Closed.Date != DateTime.MinValue.Date)
                .Select(shift => new ReportShiftModel
                {
                    Closed = shift.Closed,
                    ClosedBy = shift.ClosedShiftWorker.Name,
                    Created = shift.Created,
                    CreatedBy = shift.CreatedShiftWorker.Name,
                    OrdersCount = _dbContext.Orders.Count(z => z.ShiftId == shift.Id && !z.IsCanceled),
                    ShiftId = shift.Id,
                    TotalCard = _dbContext.OrderPayments.Where(z => z.Order.ShiftId == shift.Id && !z.Order.IsCanceled).Where(payment => payment.PaymentMethod.Type == PaymentType.Card).Sum(z => z.PaymentAmount) + _dbContext.Orders.Where(z => z.ShiftId == shift.Id && !z.IsCanceled).Select(f => f.OrderDebt.PayedOrderDebts.Where(x => x.PaymentMethod.Type == PaymentType.Card).Sum(x => x.Amount)).Sum(f => f),
                    TotalCash = _dbContext.OrderPayments.Where(z => z.Order.ShiftId == shift.Id && !z.Order.IsCanceled).Where(x => x.PaymentMethod.Type == PaymentType.Cash).Sum(z => z.PaymentAmount) + _dbContext.Orders.Where(z => z.ShiftId == shift.Id && !z.IsCanceled).Select(f => f.OrderDebt.PayedOrderDebts.Where(x => x.PaymentMethod.Type == PaymentType.Cash).Sum(x => x.Amount)).Sum(f => f),
                    Total = _dbContext.Orders.Where(z => z.ShiftId == shift.Id && !z.IsCanceled).Sum(z => z.Total),
                    Discount = _dbContext.Orders.Where(z => z.ShiftId == shift.Id && !z.IsCanceled).Sum(z => z.TotalDiscount),
                    DeliverPrice = _dbContext.Orders.Where(z => z.ShiftId == shift.Id && !z.IsCanceled).Sum(z => z.DeliverPrice)

                });

            // The grand total is taken before paging, so it covers all matching shifts, not just
            // the returned page.
            var total = await query.SumAsync(x => x.Total);
            // Paging below composes a new query and assigns it to query, so allShifts stays
            // unpaged and its aggregates span the whole range.
            var allShifts = query;

            // For example, page 3 with pageSize 20 skips 40 shifts and takes the next 20, newest
            // first. With ignorePagination every shift is returned and no ordering is applied.
            if (!ignorePagination)
                query = query.OrderByDescending(x => x.Created).Skip((currentPage - 1) * pageSize).Take(pageSize).AsNoTracking();
            
            var list = await query.ToListAsync();
            // Each CountAsync and SumAsync is a separate database query, awaited in turn.
            // ItemsCount counts shifts, while TotalOrdersCount adds up their non-canceled orders.
            var result = new PaginationObjectWithTotal<ReportShiftModel> {ItemsCount = await allShifts.CountAsync(), Items = list, Total = total,
                TotalCash = await allShifts.SumAsync(x => x.TotalCash), TotalCard = await allShifts.SumAsync(x => x.TotalCard), TotalOrdersCount = await allShifts.SumAsync(x => x.OrdersCount)};
            return result;
        }
    }
}
