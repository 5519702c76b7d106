/*
 * Builds one page of a pre-order report for a reservation date range, plus totals over the whole
 * range. One filtered query feeds the report rows, the count, the sums and the canceled prepayment
 * sum, and each of these runs as its own database query.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Controllers
{
    public partial class ReportController : BaseController
    {
        /// <summary>
        /// Excluded from routing, so other code calls it directly.
        /// </summary>
        [NonAction]
        public async Task<PaginationPreOrderObject<PreOrderReport>> GetPreOrderReports(DateTime from, DateTime to,
            int currentPage = 1, int pageSize = 5)
        {
            // Both bounds are inclusive; nothing runs yet.
            var preOrders = _dbContext.PreOrders.AsNoTracking().Where(x => x.ReservedAt >= from && x.ReservedAt <= to);
            // Each row's prepayment sum leaves out rejected and canceled prepayments.
            var result = preOrders.Select(f => new PreOrderReport
            {
                ReservedAt = f.ReservedAt,
                CreatedAt = f.CreatedAt,
                HallTitle = f.TableModelId != null ? f.TableModel.Hall.Title : null,
                OrderType = f.OrderType,
                PreOrderId = f.Id,
                State = f.State,
                TableTitle = f.TableModelId != null ? f.TableModel.Title : null,
                Total = f.Total,
                PrePaymentTotal = f.PrePayments.Where(f => f.State != PrePaymentState.Rejected && f.State != PrePaymentState.Canceled).Sum(t => t.PaymentAmount),
                CustomerPhoneNumber = f.Customer.PhoneNumber,
            });
            // Sums canceled prepayments of every pre-order in range, whatever the pre-order's
            // state, and reports them as returned.
            var allOkay = await preOrders.SelectMany(f => f.PrePayments).Where(f => f.State == PrePaymentState.Canceled).SumAsync(f => f.PaymentAmount);
            // Newest reservation first; page 3 of size 5 skips 10 rows and takes 5.
            var items = await result.OrderByDescending(x => x.ReservedAt).Skip((currentPage - 1) * pageSize)
                .Take(pageSize).AsNoTracking().ToListAsync();
            // The count includes rejected pre-orders, while both totals exclude them.
            return new PaginationPreOrderObject<PreOrderReport>
            { Items = items, ItemsCount = await preOrders.CountAsync(), 
                Total = await result.Where(x=> x.State != PreOrderState.Rejected).SumAsync(f=>f.Total),
                PrePaymentTotal = await result.Where(x=> x.State != PreOrderState.Rejected).SumAsync(f=>f.PrePaymentTotal),
                ReturnedPrePaymentTotal = allOkay,
            };
        }
    }
}
