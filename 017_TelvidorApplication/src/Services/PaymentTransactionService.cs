/*
 * Records account transactions for order payments: one entry per payment when an order is paid,
 * cancellation of those payment entries, and correction entries built from the per-method change
 * in payment totals when an order is edited. The orderId overload loads the order's payments and
 * passes them to the list overload, which adds every entry and saves once. Corrections are
 * computed per payment method and saved one entry at a time. Every entry carries the id of the
 * shift category item returned by GetShiftCategory, and all methods share the injected database
 * context.
 */
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Telvidor.Application.Services
{
    public class PaymentTransactionService : IPaymentTransactionService
    {
        /// <summary>
        /// Entities are added to this context and written by the SaveChangesAsync calls in this
        /// class, so they are persisted together with any other pending changes tracked on the same
        /// context.
        /// </summary>
        private readonly TelviDorDbContext _dbContext;

        public PaymentTransactionService(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }
        
        /// <summary>
        /// An order with no payments saves nothing, because the list overload does no work on an
        /// empty list.
        /// </summary>
        public async Task CreateOrderPaymentTransactionsAsync(
            int orderId,
            int? workerId,
            int? workerShiftId,
            decimal change = 0,
            Action<AccountTransaction> newTransactionAction = null)
        {
            var orderPayments = await _dbContext.OrderPayments.Where(t => t.OrderId == orderId).ToListAsync();

            await CreateOrderPaymentTransactionsAsync(orderPayments, workerId, workerShiftId, change, newTransactionAction);
        }

        /// <summary>
        /// Creates one order transaction per payment. The callback is invoked with each new
        /// transaction before it is added to the context.
        /// </summary>
        public async Task CreateOrderPaymentTransactionsAsync(
            IEnumerable<OrderPayment> orderPayments,
            int? workerId,
            int? workerShiftId,
            decimal change = 0,
            Action<AccountTransaction> newTransactionAction = null)
        {
            // Materialized once so that Any and the loop do not enumerate the caller's sequence
            // twice.
            var enumerable = orderPayments.ToList();

            if (enumerable.Any())
            {
                var category = await GetShiftCategory();

                // All needed payment methods are fetched in one query and keyed by Id for lookup
                // inside the loop.
                var paymentMethodIds = enumerable.Select(p => p.PaymentMethodId).Distinct();

                var paymentMethods = await _dbContext.PaymentMethods
                    .Where(pm => paymentMethodIds.Contains(pm.Id))
                    .Select(pm => new { pm.Id, pm.AccountId, pm.GuidId }).ToDictionaryAsync(pm => pm.Id);
                
                foreach (var orderPayment in enumerable)
                {
                    // A method id with no matching row leaves methodInfo null, so accountId is
                    // null and the transaction is created without an account.
                    paymentMethods.TryGetValue(orderPayment.PaymentMethodId, out var methodInfo);

                    var accountId = methodInfo?.AccountId;
                    var amount = orderPayment.PaymentAmount;

                    // Change is subtracted only from payments whose method has this exact GuidId,
                    // and is applied to the first such payment in the list only. Example: a payment of 100
                    // with change 20 books 80.
                    if (methodInfo?.GuidId == "59FFAC8D-ACE5-4758-8FB7-6C1F69713C37" && change > 0)
                    {
                        amount -= change;
                        change = 0;
                    }

                    var transaction = AccountTransaction.CreateOrderTransaction(
                        amount,
                        DateTime.Now,
                        category.Id,
                        workerId,
                        accountId,
                        orderPayment.OrderId,
                        workerShiftId);

                    // Invoked before Add, so changes the callback makes are part of what gets
                    // saved.
                    newTransactionAction?.Invoke(transaction);
                    _dbContext.AccountTransactions.Add(transaction);
                }

                // A single save writes all the new transactions together.
                await _dbContext.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Marks every payment-type transaction of the order as cancelled with one shared
        /// timestamp. Correction entries have other types and are not touched; nothing is saved
        /// when no rows match.
        /// </summary>
        public async Task CancelOrderPaymentTransactionsAsync(int orderId, int? workerId)
        {
            var transactions = await _dbContext.AccountTransactions
                .Where(t => t.TransactionModelType == TransactionModelType.Order
                    && t.TransactionModelId == orderId
                    && t.TransactionType == PaymentTransactionType.Payment).ToListAsync();

            var now = DateTime.Now;

            foreach (var transaction in transactions)
            {
                transaction.Cancel(workerId, now);
            }

            if (transactions.Any())
            {
                await _dbContext.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Example: before {cash 50} and after {cash 30, card 20} gives a cash difference of -20
        /// and a card difference of +20, so two corrections are booked.
        /// </summary>
        public async Task CreateOrderCorrectionTransactionAsync(
            Order order,
            IEnumerable<OrderPayment> copiedBeforeUpdateOrderPayments,
            int? workerId,
            int currentWorkerShiftId,
            int fromWorkerShiftId)
        {
            // Several payments with the same method are summed into one total per method.
            var copiedBeforeUpdatePaymentMethodPaymentAmounts = copiedBeforeUpdateOrderPayments.GroupBy(p => p.PaymentMethodId)
                .ToDictionary(g => g.Key, g => g.Sum(p => p.PaymentAmount));

            var orderUpdatedPaymentMethodPaymentAmounts = order.OrderPayments.GroupBy(p => p.PaymentMethodId)
                .ToDictionary(g => g.Key, g => g.Sum(p => p.PaymentAmount));

            // The union includes methods that were added or removed. GetValueOrDefault below gives
            // 0 for the side where a method is missing, so a removed payment of 40 yields a
            // difference of -40.
            var allMethodIds = copiedBeforeUpdatePaymentMethodPaymentAmounts.Keys
                .Union(orderUpdatedPaymentMethodPaymentAmounts.Keys).ToList();

            var methodInfos = await _dbContext.PaymentMethods
                .Select(t => new
                {
                    t.Id,
                    t.AccountId,
                    t.Type
                })
                .Where(t => allMethodIds.Contains(t.Id))
                .ToDictionaryAsync(t => t.Id, t => new { t.AccountId, t.Type });

            foreach (int methodId in allMethodIds)
            {
                var copiedBeforeUpdatePaymentAmount
                    = copiedBeforeUpdatePaymentMethodPaymentAmounts.GetValueOrDefault(methodId);

                var orderUpdatedPaymentMethodPaymentAmount
                    = orderUpdatedPaymentMethodPaymentAmounts.GetValueOrDefault(methodId);

                // The indexer throws KeyNotFoundException if a method id has no PaymentMethods
                // row.
                var methodInfo = methodInfos[methodId];

                // Only the updated cash total is reduced by the order's change; the before totals
                // are used as given. Example: updated cash 100 with change 20 is compared as 80.
                if (methodInfo.Type == PaymentType.Cash && order.Change > 0)
                {
                    orderUpdatedPaymentMethodPaymentAmount -= order.Change;
                }

                // The sign of the difference picks the entry type, and its absolute value is
                // booked. Example: before 50, after 30 books an order correction outcome of 20;
                // before 30, after 50 an order correction income of 20. Methods with no change in
                // total book nothing.
                var differenceAmount = orderUpdatedPaymentMethodPaymentAmount - copiedBeforeUpdatePaymentAmount;

                if (differenceAmount != 0)
                {
                    var paymentTransactionType = differenceAmount < 0
                        ? TransactionType.CorrelationNegativeDiff
                        : TransactionType.CorrelationPositiveDiff;

                    // Each call saves on its own, so corrections are committed one at a time.
                    await AddCorrelationTransaction(
                        order.Id,
                        workerId,
                        Math.Abs(differenceAmount),
                        DateTime.Now,
                        methodInfo.AccountId,
                        currentWorkerShiftId,
                        fromWorkerShiftId,
                        paymentTransactionType);
                }
            }
        }

        /// <summary>
        /// Loads the shift category on every call, then adds the correction and saves immediately.
        /// </summary>
        private async Task AddCorrelationTransaction(
            int orderId,
            int? workerId,
            decimal correctionAmount,
            DateTime date,
            int accountId,
            int workerShiftId,
            int fromWorkerShiftId,
            PaymentTransactionType paymentTransactionType)
        {
            var shiftCategory = await GetShiftCategory();

            var transaction = AccountTransaction.CreateOrderCorrectionTransaction(
                correctionAmount,
                date,
                shiftCategory.Id,
                workerId,
                accountId,
                orderId,
                workerShiftId,
                fromWorkerShiftId,
                paymentTransactionType);

            _dbContext.AccountTransactions.Add(transaction);
            await _dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Returns the first category item of type Shift, or null when there is none.
        /// </summary>
        private async Task<PaymentTransactionCategoryItem> GetShiftCategory()
        {
            var category = await _dbContext.PaymentTransactionCategoryItems.FirstOrDefaultAsync(
                x => x.TransactionCategoryType == PaymentTransactionCategoryType.Shift);

            return category;
        }
    }
}
