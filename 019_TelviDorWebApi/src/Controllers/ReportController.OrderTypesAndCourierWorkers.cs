/*
 * Builds two report payloads from queries on _dbContext. GetReportOrderTypesAsync sums order
 * payments per order type over a closed-date range, then corrects each non-gift total with paid
 * debts, prepayments and change, adding a delivery price total for plain delivery. GetWorkerReport
 * either fans out over every worker linked to a courier by calling itself once per worker id, or
 * builds one worker's report from per-cook-group item counts plus action history grouped by work
 * date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using Telvidor.Application.Extensions;
using TelviDor.Shared.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Controllers
{
    public partial class ReportController : BaseController
    {
        /// <summary>
        /// NonAction stops MVC from exposing this public method as a routed action.
        /// </summary>
        [NonAction]
        public async Task<IEnumerable<ReportOrderType>> GetReportOrderTypesAsync(DateTime from, DateTime to)
        {

            // OrderCount counts payment rows, not orders, so an order paid in two payments counts
            // twice; both range bounds are inclusive.
            var orders = await _dbContext.OrderPayments
                .Where(orderPayment => from <= orderPayment.Order.Closed && orderPayment.Order.Closed <= to)
                .Where(orderPayment => !orderPayment.Order.IsCanceled)
                .Where(orderPayment => orderPayment.Order.ExternalPaymentStatus == PaymentStatus.Canceled || orderPayment.Order.ExternalPaymentStatus == PaymentStatus.Payed)
                .GroupBy(orderPayment => new { OrderType = orderPayment.Order.OrderType })
                .Select(gr => new ReportOrderType
                {
                    Total = gr.Sum(x => x.PaymentAmount),
                    OrderCount = gr.Count(),
                    OrderType = gr.Key.OrderType
                })
                .ToListAsync();

            // Kept as an unexecuted query and reused by both prepayment sums below; it filters on
            // CreatedAt rather than an order's Closed time.
            var prePayments = _dbContext.PrePayments.Where(order => from <= order.CreatedAt && order.CreatedAt <= to);
            foreach (var order in orders)
            {
                // Types carrying the Gift flag keep the raw payment sum with no adjustments.
                if (order.OrderType.HasFlag(OrderType.Gift))
                    continue;
                
                // Shared by the change sum and the delivery price sum, each of which runs its own
                // query.
                var payedOrders = _dbContext.Orders
                    .Where(x => (int)x.OrderType == (int)order.OrderType)
                    .Where(x => from <= x.Closed && x.Closed <= to)
                    .OnlyPayed();

                var change = await payedOrders
                    .SumAsync(t => t.Change);
                
                var preOrderTotal = await prePayments
                    .OnlyPayed()
                    .Where(t => (int) t.PreOrder.OrderType == (int) order.OrderType)
                    .SumAsync(t => t.PaymentAmount);
                
                var preOrderTotalFailed = await prePayments
                    .Where(t => t.State == PaymentStatus.Canceled)
                    .Where(t => (int) t.PreOrder.OrderType == (int) order.OrderType)
                    .SumAsync(t => t.PaymentAmount);

                // Debts count by when they were paid and by the type of the order the debt belongs
                // to.
                var debtAmount = _dbContext.PayedOrderDebts
                    .Where(x => from <= x.Created && x.Created <= to)
                    .Where(x => (int) x.OrderDebt.Order.OrderType == (int) order.OrderType)
                    .Sum(f => f.Amount);
                // Example: payments 1000, debts 200, paid prepayments 300, change 50, canceled
                // prepayments 100 give 1000 + 200 + 300 - 50 - 100 = 1350.
                order.Total += debtAmount + preOrderTotal - change - preOrderTotalFailed;
                
                // Exact equality, so a combined flag value that includes Delivery gets no
                // DeliveryPriceTotal.
                if (order.OrderType == OrderType.Delivery)
                {
                    order.DeliveryPriceTotal = await payedOrders.Where(x => x.DeliveryPriceIncluded)
                        .SumAsync(x => x.DeliverPrice);
                }
            }
            return orders;
        }

        [NonAction]
        public async Task<IEnumerable<WorkerReport>> GetWorkerReport(DateTime from, DateTime to, int courierId, int workerId)
        {

            // Zero means every distinct worker of the courier; each id is reported by a recursive
            // call unwrapped with Result and Single, and because Select is deferred those queries
            // run only when the caller enumerates the result.
            if (workerId == 0)
            {
                var courierWorkers = await _dbContext.CourierWorkers.Where(w => w.ApplicationUser.CourierId == courierId)
                    .Select(w => w.WorkerId).Distinct().ToListAsync();
                return courierWorkers.Select(w => GetWorkerReport(from, to, courierId, w).Result.Single());
            }
            
            // FirstAsync throws if this worker is not linked to the courier.
            var courierWorker = await _dbContext.CourierWorkers
                .Include(c=>c.Worker)
                .FirstAsync(c =>c.ApplicationUser.CourierId == courierId && c.WorkerId == workerId);

            var workerReport = new WorkerReport
            {
                
            };
            var groupWorkerReports = new List<GroupWorkerReport>();
            // The stored CookGroup is an int bitmask; a mask of 5 picks enum values 1 and 4 but
            // not 2, and an enum value of 0 never matches.
            foreach (CookGroup item in Enum.GetValues(typeof(CookGroup)))
            {
                if ((courierWorker.CookGroup & (int)item) == 0)
                    continue;
                    
                // Item counts filter by courier and group only, so workers of one courier sharing
                // a group get the same numbers; reorder Failed sums the increase per rejected
                // item, e.g. Count 5 over PrevCount 3 adds 2, and rows without an increase are
                // excluded.
                groupWorkerReports.Add(new GroupWorkerReport
                {
                    CookGroup = item,
                    Order = new GroupOrderReport
                    {
                        Completed = _dbContext.OrderItems.Where(o => o.Order.Closed >= from && o.Order.Closed <= to)
                            .Count(o=>(o.Order.OrderStatus == OrderStatus.Closed || o.Order.OrderStatus == OrderStatus.Issued) && o.CookGroup == item && o.Order.CourierId == courierId),
                        Failed = _dbContext.OrderItems.Where(o => o.Order.Closed >= from && o.Order.Closed <= to)
                            .Count(o=>(o.Order.OrderStatus == OrderStatus.Rejected) 
                                      && o.CookGroup == item 
                                      && o.Order.CourierId == courierId)
                    },
                    Reorder =  new GroupOrderReport
                            {
                                Completed = _dbContext.ReOrderItems.Where(o => o.ReOrder.Closed >= from && o.ReOrder.Closed <= to)
                                    .Count(o=>(o.ReOrder.OrderStatus == OrderStatus.Closed || o.ReOrder.OrderStatus == OrderStatus.Issued)
                                              && o.ReOrderHistory.CookGroup == item 
                                              && o.ReOrder.CourierId == courierId),
                                Failed = _dbContext.ReOrderItems.Where(o => o.ReOrder.Closed >= from && o.ReOrder.Closed <= to)
                                    .Where(o=>o.ReOrder.OrderStatus == OrderStatus.Rejected &&
                                              o.ReOrderHistory.CookGroup == item &&
                                              o.ReOrderHistory.Count > o.ReOrderHistory.PrevCount
                                              && o.ReOrder.CourierId == courierId)
                                    .Sum(o=>o.ReOrderHistory.Count - o.ReOrderHistory.PrevCount)
                            }
                });
            }
            
            workerReport.GroupWorkers = groupWorkerReports;
            workerReport.Name = courierWorker.Worker.Name;
            
            // The lower bound tests Created while the upper bound tests Date; each WorkDate group
            // counts close-group and serving actions separately.
            var actions = await _dbContext.WorkerActionHistories
                .Where(w => w.Created >= from && w.Date <= to && w.Worker.CourierId == courierId && w.WorkerId == workerId
                            && (w.Action == Shared.Models.WorkerAction.CloseOrderGroup || w.Action == Shared.Models.WorkerAction.Serving))
                .GroupBy(h=>h.WorkDate)
                .Select(g=> new {
                    workDate = g.Key,
                    countCloseGroup = g.Count(h=> h.Action == Shared.Models.WorkerAction.CloseOrderGroup),
                    countServing = g.Count(h=> h.Action == Shared.Models.WorkerAction.Serving)
                })
                .ToListAsync();
            // Each day adds its date and its counts to the running totals.
            foreach (var item in actions)
            {
                workerReport.WorkDate.Add(item.workDate);
                workerReport.CountCloseGroup += item.countCloseGroup;
                workerReport.CountServing += item.countServing;
            }
                
            
            // Wrapped in a one-element sequence so the fan-out branch can call Single on it.
            return new [] { workerReport };
        }
    }
}
