/*
 * Builds a per-shift summary of money taken and returned, using only paid records and, for orders,
 * only closed ones. Several database queries run one after another on the same context. Order
 * payments, prepayments and repaid debts are merged into totals per payment method. Prepayment
 * returns and confirmed order-return payments form a separate storno list. Change given back on
 * orders is attributed to the cash methods those orders were paid with.
 */
using System;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Models;
using TelviDor.Domain.Enumerations;

namespace Telvidor.Application.Extensions
{
    public static partial class DbContextExtensions
    {
        public static async Task<ShiftPaymentRoot> GetShiftPaymentTotals(this DbContextBase dbContext, int shiftId)
        {
            // Only the id and the change amount are loaded. A Closed value of DateTime.MinValue
            // marks an order that is not closed.
            var ordersWithChange = await dbContext.Orders
            .OnlyPayed()
            .Where(x => x.WorkerShiftId == shiftId)
            .Where(x => x.Closed != DateTime.MinValue)
            .Where(x => x.Change > 0)
            .Select(x => new { x.Id, x.Change })
            .ToListAsync();

            var orderIds = ordersWithChange
            .Select(x => x.Id)
            .ToList();

            // Fetches the cash payments of those orders. If no order gave change, the id list is
            // empty and no rows come back.
            var cashPaymentsForChange = await dbContext.OrderPayments
                .Where(x => orderIds.Contains(x.OrderId))
                .Where(x => x.PaymentMethod.Type == PaymentType.Cash)
                .Select(x => new
                {
                    x.OrderId,
                    x.PaymentMethodId,
                    x.PaymentAmount
                }).ToListAsync();

            // Each order's whole change is credited to every cash method it was paid with. For
            // example, change 5 with cash payments on methods 1 and 2 gives {1: 5, 2: 5}.
            var changePerPaymentMethod = ordersWithChange
                .SelectMany(order => cashPaymentsForChange
                    .Where(x => x.OrderId == order.Id)
                    .Select(x => new { x.PaymentMethodId, order.Change }))
                .GroupBy(x => x.PaymentMethodId)
                .ToDictionary(g => g.Key, g => g.Sum(x => x.Change));

            var sum = await dbContext.Orders
                .OnlyPayed()
                .Where(x => x.WorkerShiftId == shiftId)
                .Where(x => x.Closed != DateTime.MinValue)
                .SumAsync(t => t.Change);

            // One row per payment of a paid, closed order, carrying the method's account and type
            // for grouping later.
            var orders = await dbContext.OrderPayments
                .OnlyPayed()
                .Where(x => x.Order.WorkerShiftId == shiftId)
                .Where(x => x.Order.Closed != DateTime.MinValue)
                .Select(x => new ShiftPaymentTotal(
                    x.PaymentAmount,
                    x.PaymentMethodId,
                    x.PaymentMethod.AccountId,
                    x.PaymentMethod.Type))
                .ToListAsync();

            // Prepayments are matched by shift alone, with no closed-order condition.
            var prepayments = await dbContext.PrePayments
                .OnlyPayed()
                .Where(x => x.WorkerShiftId == shiftId)
                .Select(x => new ShiftPaymentTotal(
                    x.PaymentAmount,
                    x.PaymentMethodId,
                    x.PaymentMethod.AccountId,
                    x.PaymentMethod.Type))
                .ToListAsync();

            // Debt repayments are counted in the shift where they were paid, without the paid
            // filter.
            var payedOrderDebts = await dbContext.PayedOrderDebts
                .Where(x => x.WorkerShiftId == shiftId)
                .Select(x => new ShiftPaymentTotal(
                    x.Amount,
                    x.PaymentMethodId,
                    x.PaymentMethod.AccountId,
                    x.PaymentMethod.Type))
                .ToListAsync();

            var prePaymentReturtedData = await dbContext.GetPrePaymentReturtedData(shiftId);

            // Return payments count only for confirmed returns in this shift whose original order
            // is not canceled.
            var stornedPayments = await dbContext
                .OrderReturnPayments
                .Where(t => t.OrderReturn.Status == OrderReturnStatus.Confirmed)
                .Where(t => t.OrderReturn.WorkerShiftId == shiftId)
                .Where(t => !t.OrderReturn.Order.IsCanceled)
                .Select(x => new ShiftPaymentTotal(
                    x.Amount,
                    x.PaymentMethodId,
                    x.PaymentMethod.AccountId,
                    x.PaymentMethod.Type))
                .ToListAsync();

            // Rows are summed per method, type and account. For example, two order payments of 10
            // and a prepayment of 4 on the same method give one total of 24. Storno rows are not
            // grouped.
            var res = orders.Concat(prepayments).Concat(payedOrderDebts)
                .GroupBy(t => new { t.PaymentMethodId, t.PaymentType, t.AccountId })
                .Select(x => new ShiftPaymentTotal(x.Sum(t => t.Total), x.Key.PaymentMethodId, x.Key.AccountId,
                    x.Key.PaymentType)).ToList();

            // The return list is extended in place, so StornedPayments holds prepayment returns
            // followed by storno rows.
            prePaymentReturtedData.AddRange(stornedPayments);

            return new ShiftPaymentRoot
            {
                AllPayments = res,
                StornedPayments = prePaymentReturtedData,
                ChangePerPaymentMethod = changePerPaymentMethod
            };
        }
    }
}
