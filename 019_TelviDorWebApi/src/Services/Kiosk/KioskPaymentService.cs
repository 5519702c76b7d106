/*
 * Takes a kiosk order from creation through payment to fulfillment, and settles orders whose
 * payment outcome is unclear. Create-and-pay requests, provider webhooks, status polls and the
 * periodic reconcile all coordinate through per-order keys of KioskOrderLock. Most of them read
 * the order again under that lock before acting on its state. Payment replies from the external
 * provider are sorted into paid, declined, pending or unanswered. Paid orders go through
 * MarkPaidAndFulfillAsync, which runs the kitchen, print, stock and transaction steps and then
 * marks the order fulfilled.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.WebApi.Extenstions;
using TelviDor.WebApi.Models.Options;
using TelviDor.WebApi.Models.Request;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Models.Common;
using Telvidor.Application.Contract.Services;
using Telvidor.Printing.Models;
using Telvidor.Printing.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace TelviDor.WebApi.Services.Kiosk
{
    public class KioskPaymentService
    {
        /// <summary>
        /// This is the comment stored on an order when reconciliation cancels it for staying unpaid
        /// too long.
        /// </summary>
        private const string CancelComment = "Не оплачен на киоске";

        /// <summary>
        /// These are subtracted from the current time to form two of the three cut-off times handed
        /// to GetForReconcile.
        /// </summary>
        private static readonly TimeSpan PaidFulfillDelay = TimeSpan.FromMinutes(1);
        private static readonly TimeSpan UncertainCheckDelay = TimeSpan.FromMinutes(1);

        private readonly TelviDorDbContext _dbContext;
        private readonly IKioskOrderService _kioskOrderService;
        private readonly IQuavonoManager _quavonoManager;
        private readonly IPaymentTransactionService _paymentTransactionService;
        private readonly IStockService _stockService;
        private readonly IKitchenPrintService _kitchenPrintService;
        private readonly INotificationManager _notificationManager;
        private readonly KioskOrderLock _kioskOrderLock;
        private readonly KioskOption _kioskOption;
        private readonly ILogger<KioskPaymentService> _logger;

        public KioskPaymentService(
            TelviDorDbContext dbContext,
            IKioskOrderService kioskOrderService,
            IQuavonoManager quavonoManager,
            IPaymentTransactionService paymentTransactionService,
            IStockService stockService,
            IKitchenPrintService kitchenPrintService,
            INotificationManager notificationManager,
            KioskOrderLock kioskOrderLock,
            IOptions<KioskOption> kioskOption,
            ILogger<KioskPaymentService> logger)
        {
            _dbContext = dbContext;
            _kioskOrderService = kioskOrderService;
            _quavonoManager = quavonoManager;
            _paymentTransactionService = paymentTransactionService;
            _stockService = stockService;
            _kitchenPrintService = kitchenPrintService;
            _notificationManager = notificationManager;
            _kioskOrderLock = kioskOrderLock;
            _kioskOption = kioskOption.Value;
            _logger = logger;
        }

        public async Task<Result<KioskOrderCreatedResponse>> CreateAndPayAsync(KioskOrderDto kioskOrderDto)
        {
            // The request is rejected before any lock is taken, since without an id a repeat
            // cannot be matched to the order it repeats.
            if (string.IsNullOrWhiteSpace(kioskOrderDto.IdempotencyId)) {
                return Result<KioskOrderCreatedResponse>.CreateFail("IdempotencyId is empty");
            }

            // одновременные повторы одного и того же заказа превращаются в серию — создание и оплата идут строго по очереди
            using (await _kioskOrderLock.AcquireAsync(KioskOrderLock.ForIdempotencyId(kioskOrderDto.IdempotencyId))) {
                // A repeated request waits on the idempotency lock, then finds the order the first
                // request created here and goes straight to payment, so it does not create a
                // second order.
                var order = await _kioskOrderService.FindByIdempotencyId(kioskOrderDto.IdempotencyId);

                if (order == null) {
                    var createResult = await _kioskOrderService.CreateOrder(kioskOrderDto);

                    if (!createResult.IsSuccess) {
                        return Result<KioskOrderCreatedResponse>.CreateFail(createResult.ErrorCode, createResult.Message);
                    }

                    order = createResult.Value;

                    _logger.LogInformation("Kiosk order {OrderId} {OrderNumber} created, total {Total}",
                        order.Id, order.OrderNumber, order.Total);
                }

                // Webhooks and reconcile lock only the order key. Taking it here serializes
                // payment against them.
                using (await _kioskOrderLock.AcquireAsync(KioskOrderLock.ForOrder(order.Id)))
                {
                    // The order is read again because a webhook or reconcile may have changed its
                    // state while this call waited. PayAsync switches on the current state.
                    order = await _kioskOrderService.GetOrder(order.Id);

                    return await PayAsync(order, kioskOrderDto.QrCode);
                }
            }
        }

        public async Task<KioskOrderStatusResponse> GetStatusAsync(string idempotencyId)
        {
            var order = await _kioskOrderService.FindByIdempotencyId(idempotencyId);

            if (order == null) {
                return new KioskOrderStatusResponse { Status = KioskPaymentStatus.NotFound };
            }

            // Only an order still Created, with an unclear attempt and a provider order, needs the
            // provider asked. Other orders are answered from stored state without locking.
            if (order.State == KioskOrderState.Created && order.PaymentUncertain && order.HasQuavonoOrder)
            {
                // была попытка пробить, но ответ не пришёл — спрашиваем Рахмат; если попытка выполняется сейчас — пусть доиграет
                using (var orderLock = await _kioskOrderLock.TryAcquireAsync(KioskOrderLock.ForOrder(order.Id)))
                {
                    // If another flow holds the order, this poll does not wait for it and reports
                    // Pending.
                    if (orderLock == null) {
                        return new KioskOrderStatusResponse { Status = KioskPaymentStatus.Pending };
                    }

                    order = await _kioskOrderService.GetOrder(order.Id);

                    // The check is repeated after locking because the holder that just released
                    // may already have settled the order.
                    if (order.State == KioskOrderState.Created && order.PaymentUncertain)
                    {
                        await ResolveByStatusAsync(order.Id);
                        order = await _kioskOrderService.GetOrder(order.Id);
                    }
                }
            }

            // Example: the order stays Created with PaymentUncertain still set after a status
            // check that returned Unknown, so the answer is Pending. Created without that flag
            // gives NotPaid.
            return order.State switch
            {
                KioskOrderState.Paid or KioskOrderState.Fulfilled => new KioskOrderStatusResponse
                {
                    Status = KioskPaymentStatus.Paid,
                    Order = Success(order).Value
                },
                KioskOrderState.Canceled => new KioskOrderStatusResponse { Status = KioskPaymentStatus.Canceled },
                _ => new KioskOrderStatusResponse
                {
                    Status = order.PaymentUncertain ? KioskPaymentStatus.Pending : KioskPaymentStatus.NotPaid
                }
            };
        }

        public async Task<bool> HandleQuavonoPaidAsync(string evnovikOrderId, string transaction, DateTime transactionTime)
        {
            // False means no order matches the provider's order id.
            var orderId = await _kioskOrderService.FindOrderIdByEvnovikOrderId(evnovikOrderId);

            if (orderId == null) {
                return false;
            }

            // Unlike polls and reconcile, the webhook waits for the lock rather than skipping, so
            // the paid notice is applied once any running attempt finishes.
            using (await _kioskOrderLock.AcquireAsync(KioskOrderLock.ForOrder(orderId.Value)))
            {
                _logger.LogInformation("Kiosk order {OrderId} payed by Quavono webhook", orderId);

                await MarkPaidAndFulfillAsync(orderId.Value, new KioskPaymentInfo
                {
                    Status = "Success",
                    Transaction = transaction,
                    PaymentTime = transactionTime != DateTime.MinValue ? transactionTime : null
                });
            }

            return true;
        }

        public async Task ReconcileAsync()
        {
            var now = DateTime.Now;
            // Example: with UnpaidOrderCancelMinutes of 15, only orders created more than 15
            // minutes ago can be cancelled in this pass.
            var cancelBefore = now - TimeSpan.FromMinutes(_kioskOption.UnpaidOrderCancelMinutes);

            var items = await _kioskOrderService.GetForReconcile(
                now - PaidFulfillDelay, now - UncertainCheckDelay, cancelBefore);

            foreach (var item in items)
            {
                using (var orderLock = await _kioskOrderLock.TryAcquireAsync(KioskOrderLock.ForOrder(item.OrderId)))
                {
                    // An order locked by another flow is skipped in this pass and is left for a
                    // later run.
                    if (orderLock == null) {
                        continue;
                    }

                    try
                    {
                        await ReconcileOrderAsync(item.OrderId, cancelBefore);
                    }
                    catch (Exception ex)
                    {
                        // A failure is logged per order, so one bad order does not stop the rest
                        // of the batch.
                        _logger.LogError(ex, "Kiosk order {OrderId} reconcile failed", item.OrderId);
                    }
                }
            }
        }

        private async Task ReconcileOrderAsync(int orderId, DateTime cancelBefore)
        {
            var order = await _kioskOrderService.GetOrder(orderId);

            if (order.State == KioskOrderState.Paid) {
                // A Paid order here is one whose fulfillment has not yet completed. It is run
                // again.
                await FulfillAsync(orderId);
                return;
            }

            if (order.State != KioskOrderState.Created) {
                return;
            }

            if (order.HasQuavonoOrder)
            {
                // Only NotPaid falls through to cancellation. A provider answer of paid is applied
                // inside ResolveByStatusAsync.
                var check = await ResolveByStatusAsync(orderId);

                if (check != PaymentCheck.NotPaid) {
                    // оплачен или статус пока неизвестен/в процессе — проверим позже, отменять точно не нужно
                    return;
                }
            }

            // An order without a provider order, or one found unpaid, is cancelled only once it is
            // older than the cut-off. A younger order waits for a later pass.
            if (order.CreatedAt < cancelBefore)
            {
                await _kioskOrderService.CancelUnpaid(orderId, CancelComment);

                _logger.LogInformation("Kiosk order {OrderId} {OrderNumber} canceled: not payed in {Minutes} minutes",
                    orderId, order.OrderNumber, _kioskOption.UnpaidOrderCancelMinutes);
            }
        }

        private async Task<Result<KioskOrderCreatedResponse>> PayAsync(KioskOrderCreatedDto order, string otp)
        {
            // Terminal states come first, so a repeated request never charges an order twice. A
            // Paid order gets the fulfillment it may have missed.
            switch (order.State)
            {
                case KioskOrderState.Fulfilled:
                    return Success(order);

                case KioskOrderState.Paid:
                    await FulfillAsync(order.Id);
                    return Success(order);

                case KioskOrderState.Canceled:
                    return MessageFail(Constants.KioskOrder_Canceled, "Заказ отменён, оформите заказ заново");
            }

            // In test mode the provider is never called, and the order is marked paid with IsTest
            // set.
            if (_kioskOption.TestPayment)
            {
                _logger.LogWarning("Kiosk TEST payment for order {OrderId}, Quavono is skipped", order.Id);

                await MarkPaidAndFulfillAsync(order.Id, new KioskPaymentInfo
                {
                    Status = "Test",
                    IsTest = true
                });

                return Success(order);
            }

            if (!order.HasQuavonoOrder)
            {
                // The provider order is created on the first attempt and saved. If creation fails,
                // nothing is recorded and the provider's error is returned.
                var quavonoOrderResult = await _quavonoManager.CreateQuavonoOrder(order.Id);

                if (!quavonoOrderResult.IsSuccess)
                {
                    _logger.LogError("Kiosk order {OrderId} Quavono order not created: {ErrorCode} {Message}",
                        order.Id, quavonoOrderResult.ErrorCode, quavonoOrderResult.Message);

                    return Fail(quavonoOrderResult.ErrorCode, quavonoOrderResult.Message);
                }

                var quavonoOrder = quavonoOrderResult.Value;

                await _kioskOrderService.SaveQuavonoOrder(order.Id,
                    quavonoOrder.EvnovikOrderId, quavonoOrder.QuavonoOrderId,
                    quavonoOrder.CheckoutUrl, quavonoOrder.ShortLink, quavonoOrder.SynchronizationOrderId);
            }
            else if (order.PaymentUncertain)
            {
                // предыдущая попытка могла уже пройти — спрашиваем
                var check = await ResolveByStatusAsync(order.Id);

                switch (check)
                {
                    case PaymentCheck.Paid:
                        return Success(order);
                    case PaymentCheck.Unknown:
                    case PaymentCheck.Pending:
                        return PendingFail();
                }
            }

            // The attempt is written before the payment call, so it is stored even when that call
            // throws or gets no reply.
            await _kioskOrderService.MarkPaymentAttempt(order.Id, otp);

            var paymentResult = await _quavonoManager.PayQuavonoOrder(new QrOrderQuavonoPayment
            {
                OrderId = order.Id,
                OTP = otp
            });

            // A success that carries Data is a completed payment. A success without Data is
            // treated as pending.
            if (paymentResult.IsSuccess && paymentResult.Value.Data != null)
            {
                _logger.LogInformation("Kiosk order {OrderId} payed {PaymentSystem}", order.Id, paymentResult.Value.Data.PaymentSystem);

                await MarkPaidAndFulfillAsync(order.Id,
                    ToPaymentInfo("Success", paymentResult.Value.Data.PaymentSystem, paymentResult.Value.Data.PaymentTime));

                return Success(order);
            }

            if (paymentResult.IsSuccess)
            {
                _logger.LogWarning("Kiosk order {OrderId} payment is pending, status {Status}", order.Id, paymentResult.Value.Error?.Code);

                return PendingFail();
            }

            // Only this error code counts as a real decline from the provider. The order is marked
            // declined and the provider's error detail is passed to the caller.
            if (paymentResult.ErrorCode == Constants.QuavonoError)
            {
                _logger.LogWarning("Kiosk order {OrderId} payment declined: {Code} {Message}",
                    order.Id, paymentResult.ErrorDetail?.Code, paymentResult.Message);

                await _kioskOrderService.MarkPaymentDeclined(order.Id);

                return new Result<KioskOrderCreatedResponse>
                {
                    ErrorCode = paymentResult.ErrorCode,
                    Message = paymentResult.Message,
                    ErrorDetail = paymentResult.ErrorDetail
                };
            }

            // Any other failure is treated as a missing reply. The order is left as it is for
            // status polls or reconcile to settle.
            _logger.LogError("Kiosk order {OrderId} payment without answer: {ErrorCode} {Message}",
                order.Id, paymentResult.ErrorCode, paymentResult.Message);

            return Fail(paymentResult.ErrorCode, paymentResult.Message);
        }

        /// <summary>
        /// Maps the provider's status onto PaymentCheck and applies it. A failed call gives Unknown
        /// and changes nothing. Paid marks the order paid and fulfills it. InProgress gives
        /// Pending. Anything else marks the order declined.
        /// </summary>
        private async Task<PaymentCheck> ResolveByStatusAsync(int orderId)
        {
            var statusResult = await _quavonoManager.GetStatus(orderId);

            if (!statusResult.IsSuccess)
            {
                _logger.LogWarning("Kiosk order {OrderId} Quavono status not received: {Message}", orderId, statusResult.Message);

                return PaymentCheck.Unknown;
            }

            var status = statusResult.Value;

            if (status.Paid)
            {
                _logger.LogInformation("Kiosk order {OrderId} found payed by status check", orderId);

                await MarkPaidAndFulfillAsync(orderId,
                    ToPaymentInfo(status.Status, status.PaymentSystem, status.PaymentTime));

                return PaymentCheck.Paid;
            }

            if (status.InProgress) {
                return PaymentCheck.Pending;
            }

            await _kioskOrderService.MarkPaymentDeclined(orderId);

            return PaymentCheck.NotPaid;
        }

        private async Task MarkPaidAndFulfillAsync(int orderId, KioskPaymentInfo payment)
        {
            var marked = await _kioskOrderService.MarkPaid(orderId, payment);

            // When MarkPaid reports false, the money was taken but the order is not fulfilled. It
            // is only logged as critical.
            if (!marked)
            {
                _logger.LogCritical("Kiosk order {OrderId} was canceled but Quavono payment succeeded — needs manual check", orderId);
                return;
            }

            await FulfillAsync(orderId);
        }

        private async Task FulfillAsync(int orderId)
        {
            // The order is read again so that only a Paid order is fulfilled. Once MarkFulfilled
            // has run, further calls from reconcile or repeated requests do nothing.
            var order = await _kioskOrderService.GetOrder(orderId);

            if (order.State != KioskOrderState.Paid) {
                return;
            }

            // The steps run in a fixed order, and each runs in isolation. MarkFulfilled runs even
            // if some of them failed, so those failures appear only in the log.
            await RunStepAsync(orderId, "kitchen", () => NotifyKitchenAsync(order));

            await RunStepAsync(orderId, "print", () => _notificationManager.PrintOrder(new PrintOrderRequest(order.Id)));

            await RunStepAsync(orderId, "stock", () => _stockService.MakeOutcomeByOrderId(order.Id));

            await RunStepAsync(orderId, "transactions", () => CreatePaymentTransactionsAsync(order.Id));

            await _kioskOrderService.MarkFulfilled(orderId);

            _logger.LogInformation("Kiosk order {OrderId} {OrderNumber} fulfilled", order.Id, order.OrderNumber);
        }

        /// <summary>
        /// The exception is swallowed after logging, so the next fulfillment step still runs.
        /// </summary>
        private async Task RunStepAsync(int orderId, string step, Func<Task> action)
        {
            try {
                await action();
            } catch (Exception ex) {
                _logger.LogError(ex, "Kiosk order {OrderId} fulfill step {Step} failed", orderId, step);
            }
        }

        private async Task NotifyKitchenAsync(KioskOrderCreatedDto order)
        {
            // Built from the order's creation time, number, type and items. The remaining
            // constructor arguments get empty strings and null.
            OrderKitchenData orderDataForKitchenModel = new OrderKitchenData(
                order.CreatedAt,
                "",
                order.OrderNumber,
                "",
                "",
                "",
                "",
                null,
                order.OrderType,
                order.OrderItems);

            KitchenPrintModel kitchenPrintModel =
                await _dbContext.GenerateKitchenModel(orderDataForKitchenModel);

            // This method runs as one fulfillment step. An exception in printing or in a
            // notification skips the notifications after it.
            _kitchenPrintService.Print(kitchenPrintModel);

            await _notificationManager.NotifyKitchenDesktopOrderCreatedOrUpdated(
                new OrderItemChangingEntity(new Domain.Entities.Order
                {
                    OrderType = order.OrderType,
                    Id = order.Id,
                    OrderNumber = order.OrderNumber,
                    Created = order.CreatedAt,
                    Total = order.Total
                }, true),
                OrderItemContainer.Create(order.OrderItems));

            await _notificationManager.NotifyTvNewOrder(new OrderForTvRequest(
                order.CreatedAt,
                order.OrderNumber,
                order.Id,
                false,
                order.OrderType));
        }

        private async Task CreatePaymentTransactionsAsync(int orderId)
        {
            // Reads the payment system stored on the first matching provider order row. It is null
            // when there is no such row.
            string paymentSystem = await _dbContext.QuavonoOrders
                .Where(t => t.OrderId == orderId)
                .Select(t => t.PaymentSystem)
                .FirstOrDefaultAsync();

            // Test-mode orders without a payment system get a fixed test comment. Otherwise the
            // payment system name becomes the comment on every transaction.
            string comment = _kioskOption.TestPayment && paymentSystem == null
                ? "Тестовая оплата киоска"
                : paymentSystem;

            var orderPayments = await _dbContext.OrderPayments
                .Where(t => t.OrderId == orderId)
                .ToListAsync();

            await _paymentTransactionService.CreateOrderPaymentTransactionsAsync(
                orderPayments,
                comment: t => t.Comment = comment);
        }

        private static KioskPaymentInfo ToPaymentInfo(string status, string paymentSystem, DateTime? paymentTime)
        {
            return new KioskPaymentInfo
            {
                Status = status,
                PaymentSystem = paymentSystem,
                PaymentTime = paymentTime
            };
        }

        /// <summary>
        /// The order type is sent to the caller as its integer value.
        /// </summary>
        private static Result<KioskOrderCreatedResponse> Success(KioskOrderCreatedDto order)
        {
            return Result<KioskOrderCreatedResponse>.CreateSuccess(new KioskOrderCreatedResponse
            {
                CreatedAt = order.CreatedAt,
                Id = order.Id,
                OrderNumber = order.OrderNumber,
                OrderType = (int) order.OrderType
            });
        }

        /// <summary>
        /// Returned whenever the payment outcome is not yet known. Its message tells the customer
        /// not to pay again.
        /// </summary>
        private static Result<KioskOrderCreatedResponse> PendingFail()
        {
            return MessageFail(Constants.KioskPayment_Pending,
                "Оплата проверяется. Не оплачивайте повторно — обратитесь к кассиру");
        }

        private static Result<KioskOrderCreatedResponse> Fail(int errorCode, string message)
        {
            return Result<KioskOrderCreatedResponse>.CreateFail(errorCode, message);
        }

        /// <summary>
        /// Unlike Fail, this also fills ErrorDetail, with the code as a string and the same
        /// message.
        /// </summary>
        private static Result<KioskOrderCreatedResponse> MessageFail(int errorCode, string message)
        {
            return new Result<KioskOrderCreatedResponse>
            {
                ErrorCode = errorCode,
                Message = message,
                ErrorDetail = new DetailerErrorResult(errorCode.ToString(), message)
            };
        }

        /// <summary>
        /// The outcome of a status check. Only NotPaid allows a new payment attempt or cancellation
        /// of the order.
        /// </summary>
        private enum PaymentCheck
        {
            Paid,
            NotPaid,
            Pending,
            Unknown
        }
    }
}
