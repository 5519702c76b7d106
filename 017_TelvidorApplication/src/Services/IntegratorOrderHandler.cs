/*
 * Applies payments and order closings that come from an integrator or from the Qrchik channel to
 * orders stored in the database. Payments are appended to the order's payment collection, the
 * order is flagged for sync, and the result is saved in one SaveChangesAsync call. Closing loads
 * the order read-only, picks a worker through a fallback chain ending in GetDefaultWorkerId, and
 * hands the actual completion to IOrderCompleteService. The integrator methods catch every
 * exception and turn it into a failed Result, while the Qrchik methods let exceptions reach the
 * caller.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Models;
using Microsoft.EntityFrameworkCore;
using TelviDor.Infrastructure.Context;
using Telvidor.Application.Contract.Services;
using Microsoft.Extensions.Logging;
using TelviDor.Domain.Entities;
using TelviDor.Shared;
using TelviDor.Shared.Responses;

namespace Telvidor.Application.Services
{
    /// <summary>
    /// Works on the injected TelviDorDbContext, so all tracked changes made here are saved together
    /// when SaveChangesAsync runs.
    /// </summary>
    public class IntegratorOrderHandler : IIntegratorOrderHandler
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IOrderCompleteService _orderCompleteService;
        private readonly ILogger<IntegratorOrderHandler> _logger;

        public IntegratorOrderHandler(
            TelviDorDbContext dbContext,
            IOrderCompleteService orderCompleteService,
            ILogger<IntegratorOrderHandler> logger)
        {
            _dbContext = dbContext;
            _orderCompleteService = orderCompleteService;
            _logger = logger;
        }

        /// <summary>
        /// Loads the order tracked by EF, so the payment added to OrderPayments and the NeedSync
        /// change are both written by the single save. The amount is not checked against the order
        /// total here, so overpayment is possible through this path.
        /// </summary>
        public async Task<Result> AddPaymentToOrder(
            int orderId,
            decimal amount,
            int paymentMethodId)
        {
            try
            {
                _logger.LogInformation(
                    "Integrator: Adding payment to order {OrderId}, Amount: {Amount}, PaymentMethodId: {PaymentMethodId}",
                    orderId, amount, paymentMethodId);

                var order = await _dbContext.Orders
                    .Include(t => t.OrderItems)
                    .Include(t => t.ServiceItem)
                    .Include(t => t.OrderPayments)
                    .FirstOrDefaultAsync(t => t.Id == orderId);

                if (order is null)
                {
                    _logger.LogWarning("Integrator: Order {OrderId} not found", orderId);
                    return Result.CreateFail(Constants.EntityNotFound);
                }

                if (order.IsCanceled)
                {
                    _logger.LogWarning("Integrator: Order {OrderId} is canceled", orderId);
                    return Result.CreateFail(Constants.OrderCanceled);
                }

                // An order counts as open only while Closed still holds DateTime.MinValue; any
                // other value means it was closed earlier.
                if (order.Closed != DateTime.MinValue)
                {
                    _logger.LogWarning("Integrator: Order {OrderId} is already closed", orderId);
                    return Result.CreateFail("Order is already closed");
                }

                var paymentMethod = await _dbContext.PaymentMethods
                    .FirstOrDefaultAsync(t => t.Id == paymentMethodId);

                if (paymentMethod is null)
                {
                    _logger.LogWarning("Integrator: PaymentMethod {PaymentMethodId} not found", paymentMethodId);
                    return Result.CreateFail("PaymentMethod not found");
                }

                // Ids are not set on the new payment; the database assigns them on save, and the
                // payment is linked both through OrderId and by being added to the loaded
                // collection.
                var orderPayment = new OrderPayment
                {
                    OrderId = orderId,
                    PaymentAmount = amount,
                    PaymentMethodId = paymentMethodId,
                    IsPrepay = false
                };

                order.OrderPayments.Add(orderPayment);
                // Marks the order so other code knows it changed; it is saved in the same call as
                // the new payment.
                order.NeedSync = true;

                await _dbContext.SaveChangesAsync();

                _logger.LogInformation("Integrator: Payment added to order {OrderId}", orderId);
                return Result.Success;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Integrator: Error adding payment to order {OrderId}", orderId);
                // The exception text is returned to the caller as the failure message rather than
                // rethrown.
                return Result.CreateFail(ex.Message);
            }
        }

        /// <summary>
        /// An order that is already closed returns Success, so repeating the call is harmless.
        /// </summary>
        public async Task<Result> CloseOrder(int orderId, int? workerId = null)
        {
            try
            {
                _logger.LogInformation("Integrator: Closing order {OrderId}, WorkerId: {WorkerId}", orderId, workerId);

                // Loaded without tracking because this method only reads the order; CompleteOrder
                // receives just the id and does its own loading.
                var order = await _dbContext.Orders
                    .AsNoTracking()
                    .FirstOrDefaultAsync(t => t.Id == orderId);

                if (order is null)
                {
                    _logger.LogWarning("Integrator: Order {OrderId} not found", orderId);
                    return Result.CreateFail(Constants.EntityNotFound);
                }

                if (order.Closed != DateTime.MinValue)
                {
                    _logger.LogInformation("Integrator: Order {OrderId} is already closed", orderId);
                    return Result.Success;
                }

                // The first non-null id wins, in the order shown. For example, with workerId null,
                // WorkerCloseId null and WaiterId 7, worker 7 is used. GetDefaultWorkerId is
                // awaited only when all four are null, because ?? stops at the first value.
                var completeWorkerId = workerId
                    ?? order.WorkerCloseId
                    ?? order.WaiterId
                    ?? order.WorkerCreateId
                    ?? await GetDefaultWorkerId();

                if (!completeWorkerId.HasValue)
                {
                    _logger.LogWarning("Integrator: Cannot close order {OrderId}, no worker found", orderId);
                    return Result.CreateFail("No worker found to close order");
                }

                var result = await _orderCompleteService.CompleteOrder(orderId, completeWorkerId.Value);

                if (result.IsSuccess)
                    _logger.LogInformation("Integrator: Order {OrderId} closed successfully", orderId);
                else
                    _logger.LogWarning("Integrator: Failed to close order {OrderId}: {Message}", orderId, result.Message);

                // Builds a new Result from the service's answer, so only success and the message
                // get through to the caller.
                return result.IsSuccess ? Result.Success : Result.CreateFail(result.Message);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Integrator: Error closing order {OrderId}", orderId);
                return Result.CreateFail(ex.Message);
            }
        }

        /// <summary>
        /// Unlike the integrator methods there is no try/catch here, so database exceptions reach
        /// the caller.
        /// </summary>
        public async Task<Result<QrchikAppliedCommand>> AddQrchikPayment(
            Guid orderSyncId,
            decimal amount,
            string paymentMethodGuidId,
            Guid paymentSyncId)
        {
            var order = await _dbContext.Orders
                .Include(t => t.OrderPayments)
                .FirstOrDefaultAsync(t => t.SyncId == orderSyncId);

            if (order is null)
                return Result<QrchikAppliedCommand>.CreateFail($"Order {orderSyncId} not found");

            // Duplicate check on the caller's payment SyncId. It comes before the closed check, so
            // a retry of a payment that was already applied still succeeds after the order has
            // been closed.
            if (await _dbContext.OrderPayments.AnyAsync(t => t.SyncId == paymentSyncId))
            {
                return Result<QrchikAppliedCommand>.CreateSuccess(
                    new QrchikAppliedCommand { OrderId = order.Id, TableId = order.TableModelId });
            }

            // Canceled and closed orders give the same failure code, so the caller cannot tell the
            // two apart.
            if (order.IsCanceled || order.Closed != DateTime.MinValue)
            {
                return Result<QrchikAppliedCommand>.CreateFail(Constants.QrchikPayment_OrderClosed,
                    "Order is already closed");
            }

            var paidSum = order.OrderPayments.Sum(t => t.PaymentAmount);
            // Change is taken off the paid sum, so the remainder is the part of the total not yet
            // covered. With Total 100, payments 80 and Change 5, the remainder is 100 - 75 = 25.
            // An amount of 25 passes; 26 fails.
            var remainder = order.Total - (paidSum - order.Change);
            if (amount > remainder)
            {
                return Result<QrchikAppliedCommand>.CreateFail(Constants.QrchikPayment_ExceedsOrderTotal,
                    "Payment amount exceeds the order remainder");
            }

            var paymentMethod = await _dbContext.PaymentMethods
                .FirstOrDefaultAsync(t => t.GuidId == paymentMethodGuidId);
            if (paymentMethod is null)
            {
                return Result<QrchikAppliedCommand>.CreateFail(Constants.QrchikPayment_PaymentMethodNotFound,
                    $"Payment method {paymentMethodGuidId} not found");
            }

            // Storing paymentSyncId on the payment is what lets the duplicate check above find it
            // on a later retry.
            order.OrderPayments.Add(new OrderPayment
            {
                OrderId = order.Id,
                PaymentAmount = amount,
                PaymentMethodId = paymentMethod.Id,
                IsPrepay = false,
                IsExternal = true,
                SyncId = paymentSyncId
            });

            order.HasExternalPayment = true;
            order.NeedSync = true;
            await _dbContext.SaveChangesAsync();

            return Result<QrchikAppliedCommand>.CreateSuccess(
                new QrchikAppliedCommand { OrderId = order.Id, TableId = order.TableModelId });
        }

        /// <summary>
        /// Takes no worker argument and does not check IsCanceled, unlike CloseOrder. An order that
        /// is already closed returns the same success payload as a fresh close.
        /// </summary>
        public async Task<Result<QrchikAppliedCommand>> CloseQrchikOrder(Guid orderSyncId)
        {
            var order = await _dbContext.Orders
                .AsNoTracking()
                .FirstOrDefaultAsync(t => t.SyncId == orderSyncId);

            if (order is null)
                return Result<QrchikAppliedCommand>.CreateFail($"Order {orderSyncId} not found");

            if (order.Closed != DateTime.MinValue)
            {
                return Result<QrchikAppliedCommand>.CreateSuccess(
                    new QrchikAppliedCommand { OrderId = order.Id, TableId = order.TableModelId });
            }

            var workerId = order.WorkerCloseId
                ?? order.WaiterId
                ?? order.WorkerCreateId
                ?? await GetDefaultWorkerId();

            if (!workerId.HasValue)
                return Result<QrchikAppliedCommand>.CreateFail("No worker found to close order");

            var result = await _orderCompleteService.CompleteOrder(order.Id, workerId.Value);

            if (!result.IsSuccess)
                return Result<QrchikAppliedCommand>.CreateFail(result.Message);

            return Result<QrchikAppliedCommand>.CreateSuccess(
                new QrchikAppliedCommand { OrderId = order.Id, TableId = order.TableModelId });
        }

        /// <summary>
        /// Returns the lowest id among workers that are not deleted. When there are none,
        /// FirstOrDefaultAsync yields 0, which becomes null so the callers can report that no
        /// worker was found.
        /// </summary>
        private async Task<int?> GetDefaultWorkerId()
        {
            var workerId = await _dbContext.Workers
                .Where(w => !w.IsDeleted)
                .OrderBy(w => w.Id)
                .Select(w => w.Id)
                .FirstOrDefaultAsync();

            return workerId > 0 ? workerId : null;
        }
    }
}
