/*
 * Declares account transaction handling for order payments. It creates transactions from a payment
 * list or an order id, cancels them for an order, and records a correction against payments copied
 * before an update.
 */
using TelviDor.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IPaymentTransactionService
    {
        /// <summary>
        /// change defaults to 0; comment, if given, is passed each new AccountTransaction.
        /// </summary>
        Task CreateOrderPaymentTransactionsAsync(IEnumerable<OrderPayment> orderPayments, int? workerId = null, int? workerShiftId = null,decimal change=0.0m,Action<AccountTransaction> comment=null);
        /// <summary>
        /// Has the same optional defaults as the list overload: no worker, no shift, change of 0
        /// and no comment callback.
        /// </summary>
        Task CreateOrderPaymentTransactionsAsync(int orderId, int? workerId = null, int? workerShiftId = null, decimal change = 0.0m, Action<AccountTransaction> comment = null);
        Task CancelOrderPaymentTransactionsAsync(int orderId, int? workerId);
        /// <summary>
        /// Takes currentWorkerShiftId and fromWorkerShiftId as required ints, unlike the nullable
        /// shift id of the create calls.
        /// </summary>
        Task CreateOrderCorrectionTransactionAsync(Order order, IEnumerable<OrderPayment> copiedBeforeUpdateOrderPayments, int? workerId,int currentWorkerShiftId,int fromWorkerShiftId);
    }
}
