using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Models.Common;
using Microsoft.EntityFrameworkCore;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Telvidor.Application.Extensions
{
    public static partial class DbContextExtensions
    {

        /// <summary>
        /// Получение информации о способах оплаты для заказа
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="orderPayments"></param>
        /// <returns></returns>
        public static async Task<IEnumerable<IPaymentData>> ToPaymentData(this TelviDorDbContext dbContext,
            IEnumerable<OrderPayment> orderPayments)
        {
            var orderPaymentsIds = orderPayments.Select(t=>t.PaymentMethodId).ToHashSet();
            
            // Loads every payment method in one query rather than one lookup per payment, keyed by
            // Id.
            var paymentsMethodsInfo = await dbContext.PaymentMethods.Select(
                t => new { t.Id, t.Title, t.GuidId, t.Type })
                .ToDictionaryAsync(t=>t.Id);

            var result = new List<IPaymentData>();

            // The result keeps the order and count of the input payments, one entry per payment.
            foreach (var orderPayment in orderPayments)
            {
                // Throws KeyNotFoundException if a payment refers to a method id missing from the
                // PaymentMethods table.
                var paymentMethod = paymentsMethodsInfo[orderPayment.PaymentMethodId];
                result.Add(new PaymentData(orderPayment.Id,
                    orderPayment.OrderId,
                    paymentMethod.GuidId,
                    orderPayment.PaymentAmount,
                    paymentMethod.Id,
                    paymentMethod.Title,
                    paymentMethod.Type ,orderPayment.IsPrepay
                    ));
            }

            return result;
        }

#if false // another version of this query (fields of another program); DbContextExtensions.ShiftPaymentTotals.cs has GetShiftPaymentTotals
        /// <summary>
        /// Получение остатка денег в кассе для смены
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="shiftId"></param>
        /// <returns></returns>
        public static async Task<ShiftPaymentRoot> GetShiftPaymentTotalAsync(
            this TelviDorDbContext dbContext   
            , int shiftId)
        {
            // For a shift with no orders every list below is empty and Change and TotalChange are
            // zero.
            var orders = await dbContext.Orders.Where(t => t.ShiftId == shiftId)
                .Select(t => new { t.Id, t.Change, t.TotalChange })
                .ToListAsync();
            

            var orderIds = orders.Select(t => t.Id).ToList();

            // Only cash payments with a positive amount can carry change handed back to the
            // customer.
            var cashPaymentsForChange = await dbContext
                .OrderPayments
                .Where(t => t.Order.ShiftId == shiftId)
                .Where(t => t.PaymentMethod.Type == PaymentType.Cash && t.PaymentAmount > 0)
                .Select(p => new {p.OrderId, p.PaymentMethodId, p.PaymentAmount })
                .ToListAsync();

            // Each cash payment row of an order is paired with the order's full Change. For
            // example, an order with Change 50 and one cash payment by method 3 yields one row of
            // 50 for method 3.
            var ordersWhereChanged = orders.Where(t => t.Change > 0 
            && cashPaymentsForChange.Any(x=>x.OrderId==t.Id))
                .Select(order =>
                {
                    var cashPaymentsForOrder = cashPaymentsForChange.Where(p => p.OrderId == order.Id).ToList();
                    var totalCash = cashPaymentsForOrder.Sum(p => p.PaymentAmount);

                    return cashPaymentsForOrder.Select(p => new
                    {
                        p.PaymentMethodId,
                        Change = totalCash > 0 ? order.Change : 0
                    });
                }).ToList();

            // These totals include prepayments as well, grouped only by method, so IsPrepay false
            // here means all payments.
            var payments = await dbContext
                .OrderPayments
                .Where(t => orderIds.Contains(t.OrderId))
                .GroupBy(t => t.PaymentMethodId)
                .Select(t => new ShiftPaymentTotal()
                {
                    PaymentMethodId = t.Key,
                    IsPrepay = false,
                    PaymentTotal = t.Sum(x => x.PaymentAmount)
                })
                .ToListAsync();
            // Prepayments are summed again on their own, so a prepaid amount appears both here and
            // in the totals above.
            var prepayPayments = await dbContext.OrderPayments
                .Where(t => orderIds.Contains(t.OrderId) && t.IsPrepay)
                .GroupBy(t => t.PaymentMethodId)
                .Select(t => new ShiftPaymentTotal()
                {
                    PaymentMethodId = t.Key,
                    IsPrepay = true,
                    PaymentTotal = t.Sum(x => x.PaymentAmount)
                })
                .ToListAsync();
            // Change goes out as a negative amount per cash method, so adding these rows to the
            // payment totals gives the cash left per method.
            var shiftPaymentsTotalChanges = ordersWhereChanged
                .SelectMany(t => t.Select(p =>
                    new ShiftPaymentTotal()
                    {
                        PaymentMethodId = p.PaymentMethodId,
                        IsPrepay = false,
                        PaymentTotal = -1 * p.Change
                    }))
                .GroupBy(t=>t.PaymentMethodId)
                .Select(x => new ShiftPaymentTotal()
                {
                    IsPrepay = false,
                    PaymentTotal = x.Sum(s=>s.PaymentTotal),
                    PaymentMethodId = x.Key
                })
                .ToList();

            var totalChange = orders.Sum(t => t.TotalChange);
            var change = orders.Sum(t => t.Change) + shiftPaymentsTotalChanges
                .Sum(t => t.PaymentTotal);

            // After this a method can appear twice in PaymentByType, once as its paid total and
            // once as its negative change row.
            payments.AddRange(shiftPaymentsTotalChanges);
            return new ShiftPaymentRoot()
            {
                PaymentByType = payments.ToList(),
                PrepayPaymentByType = prepayPayments,
                PaymentByTypeChange = shiftPaymentsTotalChanges,
                Change = change,
                TotalChange = totalChange,
                ShiftId = shiftId
            };
        }
#endif

    }
}
