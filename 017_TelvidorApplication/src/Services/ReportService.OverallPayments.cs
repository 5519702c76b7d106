/*
 * These helpers build EF Core queries over paid order items, prepayments and order-return
 * payments, narrow each one by a ReportScope, and then materialize the results. Each query first
 * applies the optional order-type filter. In shift mode it then matches only the given shift, and
 * if no shift id is set it returns zero or empty lists without querying. Otherwise it keeps
 * records inside an inclusive From..To window and filters by shift only when a shift id is
 * present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using Microsoft.EntityFrameworkCore;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;

namespace Telvidor.Application.Services
{
    public partial class ReportService : IReportService
    {
        /// <summary>
        /// Sums the service charge on paid, non-takeaway items flagged for service percentage,
        /// counting only orders with a positive rate. For example, an item totalling 250 on a 10%
        /// order adds 25.
        /// </summary>
        private async Task<decimal> CalculateServicePercentage(ReportScope scope)
        {
            var noRefundOrders = _dbContext.OrderItems
                .OnlyPayed()
                .Where(x => x.Order.ServicePercentage > 0)
                .Where(x => x.UseInServicePercentage && !x.IsTakeAway);

            if (scope.OrderType is not null)
                noRefundOrders = noRefundOrders.Where(t => t.Order.OrderType == scope.OrderType);

            if (scope.ByShift)
            {
                if (scope.ShiftId == null) return 0;
                var sid = scope.ShiftId.GetValueOrDefault();

                noRefundOrders = noRefundOrders
                    .Where(i => i.Order.WorkerShiftId == sid);
            }
            else
            {
                // The window is keyed on the order's close time, so orders still open are left
                // out.
                noRefundOrders = noRefundOrders
                    .Where(i => i.Order.Closed >= scope.From && i.Order.Closed <= scope.To)
                    .WhereIf(scope.ShiftId != null, i => i.Order.WorkerShiftId == scope.ShiftId);
            }

            // Rounding to four places is applied to each item before summing, so the result can
            // differ slightly from rounding the sum once.
            var noRefundProfit = await noRefundOrders.SumAsync(x => Math.Round((x.Total * x.Order.ServicePercentage) / 100, 4));

            return noRefundProfit;
        }

        /// <summary>
        /// The first list holds prepayments in the scope whose state is anything but Used. The
        /// second holds prepayments cancelled in the scope.
        /// </summary>
        private async Task<(List<PaymentAmountAndType> negativePreOrdersPaymentWithType, List<PaymentAmountAndType>
            positivePreOrdersPaymentWithType)> GetPrePayments(
                ReportScope scope)
        {
            var prePaymentBaseQuery = _dbContext.PrePayments
                .AsNoTracking();

            if (scope.OrderType is not null)
                prePaymentBaseQuery = prePaymentBaseQuery.Where(t => t.PreOrder.OrderType == scope.OrderType);

            // pp branches off before the base query is narrowed. pp is then filtered by the shift
            // that took the payment, while the base query is filtered by the shift that cancelled
            // it.
            var pp = prePaymentBaseQuery;
            if (scope.ByShift)
            {
                if (scope.ShiftId == null) return (new List<PaymentAmountAndType>(),
                    new List<PaymentAmountAndType>());
                var sid = scope.ShiftId.GetValueOrDefault();

                pp = pp.Where(p => p.WorkerShiftId == sid);
                prePaymentBaseQuery = prePaymentBaseQuery.Where(p => p.CanceledWorkerShiftId == sid);
            }
            else
            {
                pp = pp.Where(p => p.CreatedAt >= scope.From && p.CreatedAt <= scope.To)
                    .WhereIf(scope.ShiftId != null,
                        p => p.WorkerShiftId == scope.ShiftId);

                // In date mode cancellations are matched on the prepayment's creation time, not on
                // when it was cancelled.
                prePaymentBaseQuery = prePaymentBaseQuery
                    .Where(p => p.CreatedAt >= scope.From && p.CreatedAt <= scope.To)
                    .WhereIf(scope.ShiftId != null,
                        p => p.CanceledWorkerShiftId == scope.ShiftId);
            }


            // Cancelled prepayments also pass this filter, so one prepayment can appear in both
            // lists.
            var paymentListResult = await pp.Where(t => t.State != PrePaymentState.Used)
                .Select(t => new PaymentAmountAndType(t.PaymentMethod.Type, t.PaymentMethod.Title,
                    t.PaymentMethodId, t.PaymentAmount))
                .ToListAsync();

            var cancelledListResult = await prePaymentBaseQuery.Where(t => t.State == PrePaymentState.Canceled)
                .Select(t => new PaymentAmountAndType(t.PaymentMethod.Type, t.PaymentMethod.Title,
                    t.PaymentMethodId, t.PaymentAmount))
                .ToListAsync();
            return (paymentListResult, cancelledListResult);
        }

        /// <summary>
        /// Lists refund amounts per payment method, attributed by return date and by the shift that
        /// handled the return.
        /// </summary>
        private async Task<List<PaymentAmountAndType>> GetReturnOrderPayments(ReportScope scope)
        {
            var returnOrderBaseQuery = _dbContext.OrderReturnPayments
                .AsNoTracking();

            if (scope.OrderType is not null)
                returnOrderBaseQuery = returnOrderBaseQuery.Where(t => t.OrderReturn.Order.OrderType == scope.OrderType);

            if (scope.ByShift)
            {
                if (scope.ShiftId == null) return new List<PaymentAmountAndType>();
                var sid = scope.ShiftId.GetValueOrDefault();
                returnOrderBaseQuery =
                    returnOrderBaseQuery.Where(p => p.OrderReturn.WorkerShiftId == sid);
            }
            else
            {
                returnOrderBaseQuery = returnOrderBaseQuery
                    .Where(p => p.OrderReturn.ReturnDate >= scope.From && p.OrderReturn.ReturnDate <= scope.To)
                    .WhereIf(scope.ShiftId != null, p => p.OrderReturn.WorkerShiftId == scope.ShiftId);
            }

            // Returns in any status other than Confirmed are dropped even when they fall inside
            // the scope.
            var listResult = await returnOrderBaseQuery
                .Where(t => t.OrderReturn.Status == OrderReturnStatus.Confirmed)
                .Select(t => new PaymentAmountAndType(t.PaymentMethod.Type, t.PaymentMethod.Title,
                    t.PaymentMethodId, t.Amount))
                .ToListAsync();

            return listResult;
        }
    }
}
