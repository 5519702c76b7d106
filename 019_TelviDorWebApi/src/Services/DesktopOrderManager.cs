/*
 * Coordinates desktop order work: creating and updating orders, table moves, unions, splits and
 * transfers, and the side effects that follow. Create and update each open a transaction on the
 * shared _dbContext and run an inner method that first calls the order service, then the till,
 * Quavono, Tilla, delivery aggregator, stock, SMS, kitchen print and notification steps in a fixed
 * order. The outer method commits only when the inner one returns success. The table operations
 * hand the database work to the order operation service inside their own transaction, then print
 * and notify after the commit. Helpers such as CreateQuavonoOrder save through the same context,
 * so their writes join whatever transaction the caller has open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.Http;
using TelviDor.Infrastructure.Context;
using TelviDor.WebApi.Extenstions;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Models.Loyalty;
using Telvidor.Application.Contract.Models.Common;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Contract.Services.Loyalty;
using Telvidor.Application.Extensions;
using Telvidor.Printing.Models;
using Telvidor.Printing.Services;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Events;
using TelviDor.WebApi.Services.DeliveryAggregator;
using TelviDor.WebApi.Services.VCR;
using TelviDor.Shared.Responses;
using TelviDor.Domain.Enumerations;
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.Domain.Entities;
using TelviDor.WebApi.Models.Request;

namespace TelviDor.WebApi.Services
{
    /// <summary>
    /// Keeps no state of its own beyond the injected services. Every method reads and writes
    /// through the one _dbContext, which is why the order of SaveChangesAsync and CommitAsync calls
    /// across methods decides what persists.
    /// </summary>
    public class DesktopOrderManager : IDesktopOrderManager
    {
        /// <summary>
        /// Every transaction in this class is begun on this context. SaveChangesAsync calls made by
        /// helpers while a transaction is open, such as in CreateQuavonoOrder or
        /// HandleDeliveryAggregatorWhenUpdateOrder, become part of that transaction.
        /// </summary>
        private readonly TelviDorDbContext _dbContext;
        private readonly ISmsService _smsService;
        private readonly IRelayService _relayService;
        private readonly IOrderOperationService _orderOperationService;
        private readonly IOrderGetService _orderGetService;
        private readonly IPreOrderNotificationManager _preOrderNotificationManager;
        /// <summary>
        /// Executed without await, and only after CommitAsync has succeeded in CreateOrder or
        /// UpdateOrder. The other operations in this class never call it.
        /// </summary>
        private readonly IFireAndForgetSynchronizationSender _fireAndForgetSynchronizationSender;
        private readonly IQuavonoManager _quavonoManager;
        private readonly ILogger<DesktopOrderManager> _logger;
        private readonly IDeliveryAggregatorFactory _deliveryAggregatorFactory;
        /// <summary>
        /// Used only by TransferOrderItemsToAnotherOrder, for the busy check on the target table
        /// after the transfer has been written.
        /// </summary>
        private readonly ITableStateProvider _tableStateProvider;
        private readonly ITableOrderService _tableOrderService;
        private readonly IVCRManager _vCRManager;
        private readonly IStockService _stockService;
        /// <summary>
        /// HandleVCRRequest passes the current HttpContext to find the device by IP and token, so
        /// fiscalisation works only while a request is in progress.
        /// </summary>
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly INotificationManager _notificationManager;
        private readonly IOrderCreateService _orderCreateService;
        private readonly IOrderUpdateService _orderUpdateService;
        private readonly IKitchenPrintService _kitchenPrintService;
        /// <summary>
        /// Used for Tilla point redemption, which both create and update run after the order
        /// already exists in the open transaction.
        /// </summary>
        private readonly ILoyaltyManager _loyaltyManager;

        /// <summary>
        /// Only stores the injected services. Nothing here talks to the database or starts any
        /// work.
        /// </summary>
        public DesktopOrderManager(TelviDorDbContext dbContext,
            ISmsService smsService,
            IRelayService relayService,
            ILogger<DesktopOrderManager> logger,
            IDeliveryAggregatorFactory deliveryAggregatorFactory,
            ITableStateProvider tableStateProvider,
            ITableOrderService tableOrderService,
            IOrderOperationService orderOperationService,
            IOrderGetService orderGetService,
            IPreOrderNotificationManager preOrderNotificationManager,
            IFireAndForgetSynchronizationSender fireAndForgetSynchronizationSender,
            IQuavonoManager quavonoManager,
            IVCRManager vCRManager,
            IStockService stockService,
            IHttpContextAccessor httpContextAccessor,
            INotificationManager notificationManager,
            IOrderCreateService orderCreateService,
            IOrderUpdateService orderUpdateService,
            IKitchenPrintService kitchenPrintService,
            ILoyaltyManager loyaltyManager)
        {
            _dbContext = dbContext;
            _smsService = smsService;
            _relayService = relayService;
            _orderOperationService = orderOperationService;
            _orderGetService = orderGetService;
            _preOrderNotificationManager = preOrderNotificationManager;
            _fireAndForgetSynchronizationSender = fireAndForgetSynchronizationSender;
            _quavonoManager = quavonoManager;
            _logger = logger;
            _deliveryAggregatorFactory = deliveryAggregatorFactory;
            _tableStateProvider = tableStateProvider;
            _tableOrderService = tableOrderService;
            _vCRManager = vCRManager;
            _stockService = stockService;
            _httpContextAccessor = httpContextAccessor;
            _notificationManager = notificationManager;
            _orderCreateService = orderCreateService;
            _orderUpdateService = orderUpdateService;
            _kitchenPrintService = kitchenPrintService;
            _loyaltyManager = loyaltyManager;
        }


        /// <summary>
        /// BeginTransactionAsync is outside the try, so a failure to open the transaction
        /// propagates to the caller. Any exception thrown inside the inner method is logged and
        /// turned into SomethingWentWrong. That includes the ArgumentNullException from
        /// InvalidateRequestIfQuavono.
        /// </summary>
        public async Task<CreatedOrUpdatedOrderResult> CreateOrder(IOrderCreateDto createOrderDto)
        {
            using (var transaction = await _dbContext.Database.BeginTransactionAsync())
            {
                try
                {
                    var result = await CreateOrderInner(createOrderDto);

                    if (result.IsSuccess)
                    {
                        await transaction.CommitAsync();
                        // Runs only after the commit, so the synchronisation sender never fires
                        // for an order whose rows were dropped.
                        _fireAndForgetSynchronizationSender.Execute();
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Error while create desktop order");
                    // Disposing the transaction after this return drops any uncommitted writes.
                    // The caller gets a generic failure, not the exception.
                    return CreatedOrUpdatedOrderResult.SomethingWentWrong();
                }
            }
        }

        /// <summary>
        /// Runs inside the transaction opened by CreateOrder, which commits only when this returns
        /// success. An early fail return leaves the transaction uncommitted, so the database writes
        /// are dropped when it is disposed. Calls to the till, Quavono, Tilla or the delivery
        /// aggregator that already went out are not reversed.
        /// </summary>
        private async Task<CreatedOrUpdatedOrderResult> CreateOrderInner(IOrderCreateDto createOrderDto)
        {
            // Must run before anything else. It forces InstantlyCompleteOrder to false for Quavono
            // orders, which turns off the instant fiscalisation and the stock outcome further
            // down.
            InvalidateRequestIfQuavono(createOrderDto);

            // The create service writes the order inside the open transaction. Its error code,
            // message and error data pass through unchanged on failure.
            var createdOrderResponseResult = (await _orderCreateService.CreateOrder(createOrderDto));

            if (!createdOrderResponseResult.IsSuccess)
            {
                return CreatedOrUpdatedOrderResult.CreateFail(
                    createdOrderResponseResult.ErrorCode,
                    createdOrderResponseResult.Message,
                    createdOrderResponseResult.ErrorData);
            }

            var createdOrder = createdOrderResponseResult.Value;

            // This mapped DTO is the object finally returned. Later steps set IsFiskal, FiskalData
            // and, for checkout-URL Quavono, QuavonoResponse on it.
            var orderDto = createdOrder.Map();

            // Reads the payments the create service just saved, which is possible because they are
            // in the same transaction. One payment whose method is fiscal is enough: an order paid
            // partly in cash and partly by a non-fiscal method counts as fiscal.
            var isPaidByFiscalMethod = await _dbContext.OrderPayments.AnyAsync(t => t.OrderId == createdOrder.OrderId && t.PaymentMethod.IsFiscal);

            // Quavono and debt orders skip the till. For Quavono, InstantlyCompleteOrder is already
            // false at this point, so the IsQuavono check here only repeats that rule.
            if (createOrderDto.InstantlyCompleteOrder && isPaidByFiscalMethod && !createOrderDto.IsQuavono && !createOrderDto.IsDebt)
            {
                // On success the till response is turned into a FiskalDto. On failure its error
                // code and message become the create failure.
                var tryFiscalizeResult = await TryFiscalizeOrder(createdOrder);

                if (!tryFiscalizeResult.Success)
                {
                    return CreatedOrUpdatedOrderResult.CreateFail(tryFiscalizeResult.ErrorCode, tryFiscalizeResult.ErrorMessage);
                }

                orderDto.IsFiskal = true;
                orderDto.FiskalData = tryFiscalizeResult.FiskalDto;
            }

            if (createOrderDto.IsQuavono)
            {
                // The Quavono checks and creation run against the order just saved. Their
                // ErrorDetail code and details are carried into QuavonoFailed error data so the
                // caller can show them.
                var quavonoHandleResult = await HandleQuavono(createOrderDto.QuavonoCreation, orderDto, createdOrder);

                if (!quavonoHandleResult.IsSuccess)
                {
                    return CreatedOrUpdatedOrderResult.CreateFail(quavonoHandleResult.ErrorCode,
                                                                  quavonoHandleResult.Message,
                                                                  CreatedOrUpdatedErrorResult.QuavonoFailed(quavonoHandleResult.ErrorDetail?.Code, quavonoHandleResult.ErrorDetail?.Details));
                }
            }

            // Redeem Tilla points after order creation (order must exist first)
            if (createOrderDto.Tilla is { TillaPointsToRedeem: > 0 })
            {
                // Redeems the requested points against the new order id. Requests with no Tilla
                // block, or with zero or negative points, skip this step.
                var tillaResult = await _loyaltyManager.RedeemAsync(
                    createdOrder.OrderId,
                    createOrderDto.Tilla.TillaQrData,
                    createOrderDto.Tilla.TillaCustomerCode,
                    createOrderDto.Tilla.TillaPointsToRedeem);

                if (!tillaResult.IsSuccess)
                {
                    return CreatedOrUpdatedOrderResult.CreateFail(tillaResult.ErrorCode, tillaResult.Message);
                }
            }

            // Runs only when an aggregator is given and its type is not None. A null
            // DeliveryAggregator skips the whole block.
            if (createOrderDto.DeliveryAggregator is { Type: not DeliveryAggregatorType.None })
            {
                var provider = _deliveryAggregatorFactory.GetProvider(createOrderDto.DeliveryAggregator.Type);
                // The provider receives the full create DTO. A failure here returns before the
                // order's delivery fields change.
                var deliveryAggregatorResponse = await provider.CreateAsync(createOrderDto);

                if (!deliveryAggregatorResponse.IsSuccess)
                {
                    return CreatedOrUpdatedOrderResult.CreateFail(
                        deliveryAggregatorResponse.ErrorCode,
                        deliveryAggregatorResponse.Message ?? "Что то пошло не так");
                }

                // Loads the tracked order entity to overwrite its delivery price with the
                // aggregator's. For example, a local delivery price of 300 is replaced by the
                // aggregator's 250, and DeliveryPriceIncluded is cleared.
                var order = await _dbContext.Orders.FindAsync(createdOrder.OrderId);

                order.DeliveryPriceIncluded = false;
                order.DeliverPrice = deliveryAggregatorResponse.Value.DeliveryPrice;

                // Builds order.DeliveryDetail from the aggregator's ids and stage plus the payment
                // type, comments and ProductPaid from the request.
                order.UpsertDeliveryDetail(createOrderDto.DeliveryAggregator.Type, deliveryAggregatorResponse.Value.OnlineOrderId, deliveryAggregatorResponse.Value.ExternalOrderId,
                    deliveryAggregatorResponse.Value.ExternalDisplayId, deliveryAggregatorResponse.Value.Stage, createOrderDto.DeliveryAggregator.PaymentType,
                    createOrderDto.DeliveryAggregator.CommentToDestination, createOrderDto.DeliveryAggregator.CommentToOrigin,
                    createOrderDto.DeliveryAggregator.ProductPaid);

                // Adds the detail explicitly, then saves it together with the order changes inside
                // the open transaction.
                _dbContext.Add(order.DeliveryDetail);
                await _dbContext.SaveChangesAsync();
            }

            // Takes stock out only for instantly completed orders. Quavono orders never reach
            // this, because their flag was forced false. Debt orders with the flag set do reach it
            // even though they skip the till.
            if (createOrderDto.InstantlyCompleteOrder)
            {
                await _stockService.MakeOutcomeByOrderId(createdOrder.OrderId);
            }

            if (createOrderDto.SendSms)
            {
                // Not awaited. HandleSmsNotification queues the message and returns, and does
                // nothing without a customer phone or a worker id.
                HandleSmsNotification(createdOrder, createOrderDto.WorkerId);
            }

            // Built from the created order plus the request's kitchen comment. WorkerCreatedName
            // fills both worker-name arguments.
            var kitchenOrderData = new OrderKitchenData(
                createdOrder.CreatedAt,
                createOrderDto.CommentToKitchen,
                createdOrder.OrderNumber,
                createdOrder.WorkerCreatedName,
                createdOrder.WorkerCreatedName,
                createdOrder.TableTitle,
                createdOrder.HallTitle,
                createdOrder.TableModelId,
                createdOrder.OrderType,
                createdOrder.OrderItems);

            // Printing happens inside the inner method, before CreateOrder commits. If a later
            // step throws, the ticket is already printed even though the order rows are dropped.
            await PrintKitchenPosition(kitchenOrderData);

            // isNewOrder is true and isOrderCompleted is false. The kitchen and TV are notified,
            // but no completed notice is sent even when the order was completed instantly.
            await HandleNotification(createdOrder,
                OrderItemContainer.Create(createdOrder.OrderItems),
                createdOrder.CreatedAt,
                createdOrder.WorkerCreatedId,
                true,
                false,
                createOrderDto.CommentToKitchen,
                Enumerable.Empty<int>());

            //удаляем клиента из листа ожидания брони так как был создан новый заказ с этим клиентом
            if (createOrderDto.PreOrderId is > 0)
            {
                // A PreOrderId that is null, zero or negative is skipped.
                await _preOrderNotificationManager.UnRegisterNotification(createOrderDto.PreOrderId.Value);
            }

            if (createdOrderResponseResult.Value.HasService)
            {
                // Looks up the table by the request's TableModelId to get its relay channel. If no
                // table matches, channel 0 is passed.
                var relay = await _dbContext.Tables
                    .FirstOrDefaultAsync(t => t.Id == createOrderDto.TableModelId);

                await _relayService.TurnOnAsync(relay?.ChannelId ?? 0);
            }

            // The caller commits only after this success result is returned.
            return CreatedOrUpdatedOrderResult.CreateSuccess(orderDto);
        }

        /// <summary>
        /// Unlike CreateOrder, this explicitly rolls back on a failure result and in the catch,
        /// rather than relying only on disposal.
        /// </summary>
        public async Task<CreatedOrUpdatedOrderResult> UpdateOrder(IOrderUpdateDto updateOrderDto, string terminalToken)
        {
            using (var transaction = await _dbContext.Database.BeginTransactionAsync())
            {
                try
                {
                    // The terminal token goes through to the update service unchanged.
                    var result = await UpdateOrderInner(updateOrderDto, terminalToken);

                    if (result.IsSuccess)
                    {
                        await transaction.CommitAsync();
                        _fireAndForgetSynchronizationSender.Execute();

                        return result;
                    }

                    await transaction.RollbackAsync();
                    return result;
                }
                catch (Exception ex)
                {
                    // The exception text is logged, and the rollback below runs before
                    // SomethingWentWrong is returned.
                    _logger.LogError("Error while update desktop order {0}", ex.ToString());
                    await transaction.RollbackAsync();
                    return CreatedOrUpdatedOrderResult.SomethingWentWrong();
                }
            }
        }

        /// <summary>
        /// Runs inside the transaction opened by UpdateOrder. Any failure result returned here
        /// rolls back every database write made so far. Calls to the till, Quavono, loyalty or
        /// delivery services that already happened are not undone by that rollback.
        /// </summary>
        private async Task<CreatedOrUpdatedOrderResult> UpdateOrderInner(IOrderUpdateDto updateOrderDto, string terminalToken)
        {
            // The update DTO is passed where a create DTO is expected. For Quavono updates, the
            // forced InstantlyCompleteOrder = false is therefore already set when the update
            // service reads the request.
            InvalidateRequestIfQuavono(updateOrderDto);

            // The update service writes the order changes inside the open transaction. Its error
            // data is returned unchanged on failure.
            var updatedOrderResponse = await _orderUpdateService.UpdateOrder(updateOrderDto, terminalToken);

            if (!updatedOrderResponse.IsSuccess)
            {
                return CreatedOrUpdatedOrderResult.CreateFail(
                    updatedOrderResponse.ErrorCode,
                    updatedOrderResponse.Message,
                    updatedOrderResponse.ErrorData);
            }

            var updatedOrder = updatedOrderResponse.Value;

            var orderDto = updatedOrder.Map();

            // Fiscalises only when the order has a completion time (CompletedAt not MinValue),
            // SendTax is set and the request is not debt. A completed order with SendTax false
            // skips the till but still gets the stock outcome further down.
            if (updatedOrder.CompletedAt != DateTime.MinValue && updatedOrder.SendTax &&
                !updateOrderDto.IsDebt)
            {
                var tryFiscalizeResult = await TryFiscalizeOrder(updatedOrder);

                if (!tryFiscalizeResult.Success)
                {
                    return CreatedOrUpdatedOrderResult.CreateFail(tryFiscalizeResult.ErrorCode, tryFiscalizeResult.ErrorMessage);
                }

                orderDto.IsFiskal = true;
                orderDto.FiskalData = tryFiscalizeResult.FiskalDto;
            }

            // Delivery handling runs before printing and stock. A delivery failure returns before
            // either happens.
            var deliveryResult = await HandleDeliveryAggregatorWhenUpdateOrder(updatedOrder, updateOrderDto);

            if (!deliveryResult.IsSuccess)
            {
                return CreatedOrUpdatedOrderResult.CreateFail(
                    deliveryResult.ErrorCode,
                    deliveryResult.Message);
            }

            // The kitchen ticket uses the current time and the stored order's CommentToKitchen.
            // The notification below uses the request's CommentToKitchen.
            var kitchenOrderData = updatedOrder.KitchenDataFromUpdatedResponse(DateTime.Now, updatedOrder.CommentToKitchen);

            await PrintKitchenPosition(kitchenOrderData);

            // Stock outcome follows the stored completion time, not the InstantlyCompleteOrder
            // flag as it does in create.
            if (updatedOrder.CompletedAt != DateTime.MinValue)
            {
                await _stockService.MakeOutcomeByOrderId(updatedOrder.OrderId);
            }

            // The SMS is queued in the background before the Quavono and Tilla steps. It is not
            // withdrawn if those steps fail and the transaction rolls back.
            if (updateOrderDto.SendSms)
            {
                HandleSmsNotification(updatedOrder, updateOrderDto.WorkerId);
            }

            // Quavono handling comes after stock, printing and SMS. A Quavono failure still rolls
            // back the database changes.
            if (updateOrderDto.IsQuavono)
            {
                // Runs the same prepayment, ICPS and validation checks as in create, against the
                // updated order.
                var quavonoHandleResult = await HandleQuavono(updateOrderDto.QuavonoCreation, orderDto, updatedOrder);

                if (!quavonoHandleResult.IsSuccess)
                {
                    return CreatedOrUpdatedOrderResult.CreateFail(
                        quavonoHandleResult.ErrorCode,
                        quavonoHandleResult.Message,
                        CreatedOrUpdatedErrorResult.QuavonoFailed(quavonoHandleResult.ErrorDetail?.Code,
                            quavonoHandleResult.ErrorDetail?.Details));
                }
            }

            // Redeem Tilla points after order update
            if (updateOrderDto.Tilla is { TillaPointsToRedeem: > 0 })
            {
                // The same redemption call as in create, using the updated order's id.
                var tillaResult = await _loyaltyManager.RedeemAsync(
                    updatedOrder.OrderId,
                    updateOrderDto.Tilla.TillaQrData,
                    updateOrderDto.Tilla.TillaCustomerCode,
                    updateOrderDto.Tilla.TillaPointsToRedeem);

                if (!tillaResult.IsSuccess)
                {
                    // Only this update path logs the redemption failure before returning it.
                    _logger.LogWarning("Failed to redeem Tilla points for order {OrderId}: {Error}",
                        updatedOrder.OrderId, tillaResult.Message);

                    return CreatedOrUpdatedOrderResult.CreateFail(
                        tillaResult.ErrorCode,
                        tillaResult.Message);
                }
            }

            // UnionedTablesIdList is JSON text on the updated order. For example, "[3,7]" becomes
            // the ids 3 and 7. A null value leaves the list empty.
            var unionedTablesIdList = Enumerable.Empty<int>();

            if (updatedOrder.UnionedTablesIdList != null)
            {
                unionedTablesIdList = JsonSerializer.Deserialize<IEnumerable<int>>(updatedOrder.UnionedTablesIdList);
            }

            // The completed flag comes from CompletedAt, so completing an order through update
            // triggers NotifyDesktopOrderCompleted with the unioned table ids.
            await HandleNotification(updatedOrder,
                updatedOrder.OrderItemContainer!,
                DateTime.Now,
                updateOrderDto.WorkerId,
                false,
                updatedOrder.CompletedAt != DateTime.MinValue,
                updateOrderDto.CommentToKitchen,
                unionedTablesIdList);

            return CreatedOrUpdatedOrderResult.CreateSuccess(orderDto);
        }

        /// <summary>
        /// Checks run in this order: prepayments, local product ICPS codes, then remote product
        /// validation. Only after all three pass is the Quavono order created, by OTP or by checkout
        /// URL.
        /// </summary>
        private async Task<Result> HandleQuavono(QuavonoCreationDto quavonoCreationDto, OrderDtoResponse orderDtoResponse, IOrderResponse orderResponse)
        {
            // Before create quavono order check current order if this order have order prepayments, return fail result
            var hasPayments = await _dbContext.OrderHasAnyPreOrderPrepaymentsOrOrderPrePayments(orderResponse.OrderId);

            // Any prepayment on the order or its pre-order blocks Quavono creation before any
            // remote call.
            if (hasPayments)
            {
                return Result<OrderDtoResponse>.CreateFail(Constants.UnableCreateQuavonoOrder_CurrentOrderHasPrePayments);
            }

            // Local check on the order's items. The titles of products with a blank Icps are
            // joined with commas, so two such products "Tea" and "Cake" produce "Tea,Cake".
            var productItemsWithoutIcps = await _dbContext.OrderItems
                .Where(t => t.OrderId == orderDtoResponse.OrderId)
                .Where(t => string.IsNullOrWhiteSpace(t.Product.Icps))
                .Select(t => t.Product.Title)
                .ToListAsync();

            if (productItemsWithoutIcps.Any())
            {
                return Result.CreateFail(Constants.SomeProductsDontHaveIcpsOrBarCodeOrPackageCode, string.Join(",", productItemsWithoutIcps));
            }

            // Remote validation gets the ArticulId of each item's product.
            var validated = await ValidateQuavonoOrder(orderDtoResponse.OrderId);

            // Stops only when validation failed and returned ErrorData. A failed validation
            // without ErrorData falls through to creation.
            if (!validated.IsSuccess && validated.ErrorData != null)
            {
                // Maps the product ArticulIds returned by the remote check back to local titles.
                // Ids with no matching product add nothing to the message.
                var productsIdWithoutIcps = await _dbContext.Products
                    .Where(t => validated.ErrorData.ProductsIdWithoutIcps.Contains(t.ArticulId))
                    .Select(t => t.Title)
                    .ToListAsync();

                return Result.CreateFail(Constants.SomeProductsDontHaveIcpsOrBarCodeOrPackageCode, string.Join(",", productsIdWithoutIcps));
            }

            // Filled by whichever creation branch runs and used only for the log line below.
            string evnovikOrderId = null;

            // Only the Otp and CheckoutUrllWithoutPayment methods create anything. Any other
            // method returns success without a Quavono order.
            if (quavonoCreationDto.CreationMethod == QuavonoCreationMethod.Otp)
            {
                // The OTP path creates and pays in one call. On success the local order becomes
                // Payed and Completed.
                var quavonoOrderResult = await CreateAndPayQuavonoOrder(orderResponse.OrderId, quavonoCreationDto.OTP);

                if (!quavonoOrderResult.IsSuccess)
                {
                    // The result is rebuilt by hand so ErrorDetail survives. The callers read it
                    // to build QuavonoFailed.
                    return new Result<OrderDtoResponse>()
                    {
                        ErrorCode = quavonoOrderResult.ErrorCode,
                        ErrorDetail = quavonoOrderResult.ErrorDetail,
                        IsSuccess = quavonoOrderResult.IsSuccess,
                        Message = quavonoOrderResult.Message
                    };
                }

                evnovikOrderId = quavonoOrderResult.Value.EvnovikOrderId;
            }

            if (quavonoCreationDto.CreationMethod == QuavonoCreationMethod.CheckoutUrllWithoutPayment)
            {
                // The checkout-URL path only creates the Quavono order and marks it Created.
                // Payment happens later, outside this call.
                var quavonoOrderResult = await CreateQuavonoOrder(orderResponse.OrderId);

                if (!quavonoOrderResult.IsSuccess)
                {
                    return new Result<OrderDtoResponse>()
                    {
                        ErrorCode = quavonoOrderResult.ErrorCode,
                        ErrorDetail = quavonoOrderResult.ErrorDetail,
                        IsSuccess = quavonoOrderResult.IsSuccess,
                        Message = quavonoOrderResult.Message
                    };
                }

                evnovikOrderId = quavonoOrderResult.Value.EvnovikOrderId;
                // Only the checkout-URL path puts the Quavono response on the DTO returned to the
                // caller.
                orderDtoResponse.QuavonoResponse = quavonoOrderResult.Value;
            }

            if (!string.IsNullOrWhiteSpace(evnovikOrderId))
            {
                _logger.LogInformation("Evnovik id for quavono {QuavonoId} for local orderId {OrderId}", evnovikOrderId, orderResponse.OrderId);
            }

            return Result.Success;
        }

        /// <summary>
        /// Public, so it may run outside any transaction. Called from HandleQuavono, its save joins
        /// the create or update transaction. Orders whose external payment status is Canceled are
        /// refused before the remote call.
        /// </summary>
        public async Task<Result<QuavonoOrderResponseDto>> CreateQuavonoOrder(int orderId)
        {
            // An order id that does not exist gives false here, so the remote call is still made.
            var orderCanceled = await _dbContext.Orders.AnyAsync(t => t.Id == orderId && t.ExternalPaymentStatus == ExternalPaymentStatus.Canceled);

            if (orderCanceled)
            {
                return Result<QuavonoOrderResponseDto>.CreateFail(Constants.UnableCreateQuavono_CurrentOrderQuavonoIsCanceled);
            }

            var quavonoOrderResult = await _quavonoManager.CreateQuavonoOrder(orderId);

            // A null result from the manager is logged and turned into a generic failure rather
            // than dereferenced.
            if (quavonoOrderResult == null)
            {
                _logger.LogWarning("Create quavono order result is null for order id {OrderId}", orderId);
                return Result<QuavonoOrderResponseDto>.CreateFail(Constants.SomethingWentWrong);
            }

            if (quavonoOrderResult.IsSuccess)
            {
                var order = await _dbContext.Orders.FindAsync(orderId);
                // The order's ArticulId is overwritten with the synchronisation order id returned
                // by Quavono.
                order.ArticulId = quavonoOrderResult.Value.SynchronizationOrderId;
                // Marks the order as having a created but unpaid external payment, the state
                // CreateAndPayQuavonoOrder later moves to Payed.
                order.ExternalPaymentStatus = ExternalPaymentStatus.Created;

                var orderQuavonoExist = await _dbContext.QuavonoOrders.AnyAsync(t => t.OrderId == orderId);

                // On a repeat call an existing QuavonoOrder row is kept as it is, and its URL and
                // ids are not refreshed.
                if (!orderQuavonoExist)
                {
                    var quavonoOrder = new QuavonoOrder()
                    {
                        EvnovikOrderId = quavonoOrderResult.Value.EvnovikOrderId,
                        CheckoutUrl = quavonoOrderResult.Value.CheckoutUrl,
                        ShortLink = quavonoOrderResult.Value.ShortLink,
                        QuavonoOrderId = quavonoOrderResult.Value.QuavonoOrderId,
                        OrderId = order.Id
                    };

                    _dbContext.QuavonoOrders.Add(quavonoOrder);
                }

                // Saves the order status and ArticulId change even when the QuavonoOrder row
                // already existed.
                await _dbContext.SaveChangesAsync();
            }

            // The link returned prefers ShortLink. When ShortLink is null, CheckoutUrl is returned
            // together with the Evnovik id.
            return quavonoOrderResult.IsSuccess ?
                Result<QuavonoOrderResponseDto>.CreateSuccess(new QuavonoOrderResponseDto(
                    quavonoOrderResult.Value.ShortLink ?? quavonoOrderResult.Value.CheckoutUrl,
                    quavonoOrderResult.Value.EvnovikOrderId)) :
                Result<QuavonoOrderResponseDto>.CreateFail(quavonoOrderResult.ErrorCode, quavonoOrderResult.Message);
        }


        /// <summary>
        /// Creates the Quavono order and charges the payment with the OTP in one step. On success
        /// the local order is marked Payed and Completed.
        /// </summary>
        public async Task<Result<QuavonoOrder>> CreateAndPayQuavonoOrder(int orderId, string otp)
        {
            // The same Canceled guard as CreateQuavonoOrder, so a canceled Quavono order is never
            // charged.
            var orderCanceled = await _dbContext.Orders.AnyAsync(t => t.Id == orderId && t.ExternalPaymentStatus == ExternalPaymentStatus.Canceled);

            if (orderCanceled)
            {
                return Result<QuavonoOrder>.CreateFail(Constants.UnableCreateQuavono_CurrentOrderQuavonoIsCanceled);
            }

            // Creation and charge with the OTP happen remotely in one step. A failure is copied
            // field by field so ErrorDetail is kept.
            var quavonoOrderResult = await _quavonoManager.CreateAndPay(orderId, otp);

            if (!quavonoOrderResult.IsSuccess)
            {
                return new Result<QuavonoOrder>()
                {
                    ErrorCode = quavonoOrderResult.ErrorCode,
                    ErrorDetail = quavonoOrderResult.ErrorDetail,
                    IsSuccess = quavonoOrderResult.IsSuccess,
                    Message = quavonoOrderResult.Message
                };
            }

            var order = await _dbContext.Orders.FindAsync(orderId);
            // The order's ArticulId is the synchronisation order id the payment was made under, which the
            // later status, cancel and SMS calls name.
            order.ArticulId = quavonoOrderResult.Value.OrderId;
            order.ExternalPaymentStatus = ExternalPaymentStatus.Payed;
            // Paying through Quavono also completes the order locally.
            order.OrderStatus = OrderStatus.Completed;

            // Reuses an existing QuavonoOrder row for this order, such as one left by an earlier
            // checkout-URL creation, and overwrites all its payment and link fields.
            var quavonoOrder = await _dbContext.QuavonoOrders.FirstOrDefaultAsync(t => t.OrderId == order.Id);

            if (quavonoOrder == null)
            {
                quavonoOrder = new QuavonoOrder();
            }

            quavonoOrder.PaymentId = quavonoOrderResult.Value.PaymentId;
            quavonoOrder.PaymentSystem = quavonoOrderResult.Value.PaymentSystem;
            quavonoOrder.CardType = quavonoOrderResult.Value.CardType;
            quavonoOrder.PermormTime = quavonoOrderResult.Value.PaymentTime;
            quavonoOrder.EvnovikOrderId = quavonoOrderResult.Value.EvnovikOrderId;
            quavonoOrder.QuavonoOrderId = quavonoOrderResult.Value.QuavonoOrderId;
            quavonoOrder.CheckoutUrl = quavonoOrderResult.Value.CheckoutUrl;
            quavonoOrder.Transaction = quavonoOrderResult.Value.Transaction;
            quavonoOrder.ShortLink = quavonoOrderResult.Value.ShortLink;

            // Id 0 marks a row that has not been saved yet. Only then is OrderId set and the row
            // added. An existing tracked row is saved by the SaveChangesAsync below.
            if (quavonoOrder.Id == 0)
            {
                quavonoOrder.OrderId = orderId;
                _dbContext.QuavonoOrders.Add(quavonoOrder);
            }

            await _dbContext.SaveChangesAsync();

            return Result<QuavonoOrder>.CreateSuccess(quavonoOrder);
        }

        /// <summary>
        /// Collects the ArticulId of each item's product. A product on several items appears once
        /// per item. The manager's result is returned as it is.
        /// </summary>
        private async Task<ResultWithError<object, ValidatedQuavonoOrderErrorResponseDto>> ValidateQuavonoOrder(int orderId)
        {
            var productsIdList = await _dbContext.OrderItems.Where(t => t.OrderId == orderId)
                    .Select(t => t.Product.ArticulId)
                    .ToListAsync();

            var validated = await _quavonoManager.ValidateProducts(new ValidateQuavonoOrderDto() { ProductsIdList = productsIdList });

            return validated;
        }

        /// <summary>
        /// Turns the till response into a tuple. On success the error code is 0 and the message
        /// empty, and the FiskalDto comes from ToFiskaDto.
        /// </summary>
        private async Task<(bool Success, int ErrorCode, string ErrorMessage, FiskalDto FiskalDto)> TryFiscalizeOrder(IOrderResponse orderResponse)
        {
            var vscResult = await HandleVCRRequest(orderResponse);

            if (!vscResult.Success)
            {
                return (false, vscResult.ErrorCode, vscResult.Error, null);
            }

            return (true, 0, string.Empty, vscResult.ToFiskaDto());
        }

        /// <summary>
        /// Always notifies the kitchen of the change. The TV is told only for new orders, and the
        /// completed notice is sent only when isOrderCompleted is true. The last argument of the
        /// change model is always false here.
        /// </summary>
        private async Task HandleNotification(IOrderResponse createdOrder, OrderItemContainer orderItemContainer, DateTime date, int? workerId, bool isNewOrder, bool isOrderCompleted, string comment, IEnumerable<int> unionedTablesIdList)
        {
            var orderItemChanging = new OrderItemChangingEntityModel(createdOrder.OrderId,
                createdOrder.TableModelId,
                createdOrder.OrderNumber,
                createdOrder.Total,
                date,
                createdOrder.OrderType,
                workerId,
                isNewOrder,
                comment,
                false);


            await _notificationManager.NotifyKitchenDesktopOrderCreatedOrUpdated(new OrderItemChangingEntity(orderItemChanging), orderItemContainer, workerId);

            if (isNewOrder)
            {
                await _notificationManager.NotifyTvNewOrder(new OrderForTvRequest(createdOrder.CreatedAt, createdOrder.OrderNumber, createdOrder.OrderId, false, createdOrder.OrderType));
            }

            if (isOrderCompleted)
            {
                // The completed notice lists the product ids of the items BuildItemsForKitchen
                // returns, along with the unioned table ids.
                await _notificationManager.NotifyDesktopOrderCompleted(createdOrder.OrderId, createdOrder.TableModelId, false, unionedTablesIdList, orderItemContainer.BuildItemsForKitchen().Select(t => t.ProductId));
            }

        }

        /// <summary>
        /// Builds the print model from the database, then calls Print without await, so this
        /// method's own await covers only the model building.
        /// </summary>
        private async Task PrintKitchenPosition(IOrderKitchenData orderKitchenData)
        {
            var printModel = await _dbContext.GenerateKitchenModel(orderKitchenData);
            _kitchenPrintService.Print(printModel);
        }

        private async Task<VCRResponse> HandleVCRRequest(IOrderResponse createdOrderResponse)
        {
            // The device is looked up from the request's IP and token. Without a matching device,
            // the lookup's error code and message come back inside a VCRResponse.
            var vcrResult = await _dbContext.GetVCRDeviceByIPAndToken(_httpContextAccessor.HttpContext);

            if (!vcrResult.IsSuccess)
            {
                return new VCRResponse() { ErrorCode = vcrResult.ErrorCode, Error = vcrResult.Message };
            }

            // The sale is made on the found device for the given order id, and its response is
            // returned unchanged.
            var saleResult = await _vCRManager.SaleFromDesktop(createdOrderResponse.OrderId, vcrResult.Value);

            return saleResult;
        }

        /// <summary>
        /// Throws for Quavono requests without QuavonoCreation. That exception is caught by the outer
        /// try and returned as SomethingWentWrong.
        /// </summary>
        private void InvalidateRequestIfQuavono(IOrderCreateDto orderCreateDto)
        {
            // Non-Quavono requests are left untouched.
            if (!orderCreateDto.IsQuavono)
            {
                return;
            }

            if (orderCreateDto.QuavonoCreation == null)
            {
                throw new ArgumentNullException("QuavonoCreation is null when order should create quavono order");
            }

            //Quavono order try to create only after order creatation that why we need force this option
            orderCreateDto.InstantlyCompleteOrder = false;
        }


        /// <summary>
        /// Chooses create, update or nothing. Request aggregator with no stored detail, or with a
        /// detail in a canceled stage: create. No request aggregator and an active stored detail:
        /// update, using the stored type. No request aggregator and a canceled stored detail:
        /// nothing. Neither: nothing.
        /// </summary>
        private async Task<Result> HandleDeliveryAggregatorWhenUpdateOrder(UpdatedOrderResponse updateResponse, IOrderUpdateDto updateOrderDto)
        {
            // Loads the stored detail and attaches it to the tracked order. UpsertDeliveryDetail
            // and the Id check below then work on that same instance.
            var deliveryDetail = await _dbContext.Set<DeliveryDetail>().FirstOrDefaultAsync(t => t.OrderId == updateOrderDto.OrderId);
            var order = await _dbContext.Orders.FindAsync(updateOrderDto.OrderId);
            order.DeliveryDetail = deliveryDetail;

            // ReSharper disable once ConvertIfStatementToNullCoalescingExpression
            var aggregatorType = updateOrderDto.DeliveryAggregator is null ? DeliveryAggregatorType.None : updateOrderDto.DeliveryAggregator.Type;
            // Falls back to the stored aggregator type when the request names none.
            if (aggregatorType == DeliveryAggregatorType.None && deliveryDetail is not null)
            {
                aggregatorType = deliveryDetail.AggregatorType;
            }

            if (aggregatorType == DeliveryAggregatorType.None)
            {
                return Result.Success;
            }

            var provider = _deliveryAggregatorFactory.GetProvider(aggregatorType);

            // Creation needs an aggregator in the request. Without one, a canceled detail is never
            // recreated.
            var shouldCreate = updateOrderDto.DeliveryAggregator is not null &&
                               (deliveryDetail is null || provider.IsCanceledStage(deliveryDetail.Stage));

            var shouldUpdate = !shouldCreate &&
                               deliveryDetail is not null && !provider.IsCanceledStage(deliveryDetail.Stage);

            if (shouldCreate)
            {
                // When the request carries no customer data, it is filled from the order's
                // CustomerAddressId. If no address matches, it stays null.
                if (updateOrderDto.CustomerOrderDto is null)
                {
                    updateOrderDto.CustomerOrderDto =
                        await _dbContext.CustomerAddresses.Where(t => t.Id == order.CustomerAddressId).Select(t => new CustomerOrderDto()
                        {
                            AddressComment = t.AddressComment,
                            CustomerAddress = t.Address,
                            CustomerName = t.Customer.FIO,
                            CustomerPhoneNumber = t.Customer.PhoneNumber,
                            DeliveryPrice = t.DeliveryPrice,
                            Entrance = t.Entrance,
                            FlatNumber = t.FlatNumber,
                            FloorNumber = t.FloorNumber,
                            Latitude = t.Location.Latitude,
                            Longitude = t.Location.Longitude
                        })
                        .FirstOrDefaultAsync();
                }

                // The provider gets the whole update DTO, including the customer data filled in
                // above.
                var createResult = await provider.CreateAsync(updateOrderDto);

                if (!createResult.IsSuccess)
                {
                    return Result.CreateFail(createResult.ErrorCode, createResult.Message);
                }

                // Stores the new ids and stage on the detail, and replaces the order's delivery
                // price with the aggregator's.
                UpdateDeliveryDetail(order, aggregatorType, updateOrderDto.DeliveryAggregator!, createResult.Value);

                order.DeliveryPriceIncluded = false;
                order.DeliverPrice = createResult.Value.DeliveryPrice;
            }
            else if (shouldUpdate)
            {
                var updateResult = await provider.UpdateAsync(updateResponse, updateOrderDto.DeliveryAggregator!);

                if (!updateResult.IsSuccess)
                {
                    return Result.CreateFail(updateResult.ErrorCode, updateResult.Message);
                }

                // Without a request aggregator, the payment type, comments and ProductPaid are
                // rebuilt from the stored detail, so the update keeps the existing values.
                var deliveryDto = updateOrderDto.DeliveryAggregator ?? new DeliveryAggregatorDto(order.DeliveryDetail.AggregatorType, order.DeliveryDetail.ProductPaid,
                    order.DeliveryDetail.CommentToDestination, order.DeliveryDetail.CommentToOrigin, order.DeliveryDetail.PaymentType);

                UpdateDeliveryDetail(order, aggregatorType, deliveryDto, updateResult.Value);

                order.DeliveryPriceIncluded = false;
                order.DeliverPrice = updateResult.Value.DeliveryPrice;
            }
            else
            {
                return Result.Success;
            }

            // A detail with Id 0 was just created by UpsertDeliveryDetail and must be added. An
            // existing one is already tracked.
            if (order.DeliveryDetail.Id == 0)
            {
                _dbContext.Add(order.DeliveryDetail);
            }

            // Saves inside the update transaction, so a later Quavono or Tilla failure rolls these
            // delivery fields back.
            await _dbContext.SaveChangesAsync();

            return Result.Success;
        }

        /// <summary>
        /// Combines the aggregator response's ids and stage with the payment type, comments and
        /// ProductPaid from the given DTO.
        /// </summary>
        private void UpdateDeliveryDetail(Order order, DeliveryAggregatorType aggregatorType, DeliveryAggregatorDto dto, DeliveryOrderCreatedResponse response)
        {
            order.UpsertDeliveryDetail(aggregatorType, response.OnlineOrderId, response.ExternalOrderId,
                response.ExternalDisplayId, response.Stage, dto.PaymentType, dto.CommentToDestination, dto.CommentToOrigin,
                dto.ProductPaid);
        }

        /// <summary>
        /// Only the move itself runs in the transaction. Printing and notifications come after the
        /// commit and outside the try, so an exception there reaches the caller after the move is
        /// already saved.
        /// </summary>
        public async Task<Result> MoveGuestItems(MoveGuestToAnotherTableRequest movingGuestItemIntoNewOrderRequest)
        {
            // Declared outside the using block so the committed move result is still available
            // after the transaction is disposed.
            var moveResult = new Result<MovingGuestItemsResult>();
            using (var transaction = await _dbContext.Database.BeginTransactionAsync())
            {
                try
                {
                    moveResult = await _orderOperationService.MoveGuestItemsToAnotherTable(movingGuestItemIntoNewOrderRequest);
                    if (!moveResult.IsSuccess)
                    {
                        return Result.CreateFail(moveResult.ErrorCode, moveResult.Message);
                    }

                    await transaction.CommitAsync();
                }
                catch (Exception exc)
                {
                    _logger.LogError(exc, "Error while MoveGuestItems desktop orderId {0}", movingGuestItemIntoNewOrderRequest.FromTableId);
                    await transaction.RollbackAsync();
                    return Result<OrderDtoResponse>.CreateFail(Constants.SomethingWentWrong);
                }
            }

            // The kitchen ticket for the moved items is printed only after the commit succeeded.
            await PrintKitchenPosition(moveResult.Value.OrderKitchenData);

            var kitchenData = moveResult.Value.OrderKitchenData;

            await _notificationManager.ReloadTable(moveResult.Value.TargetTableId);

            // Built with the current time and OpenTable type for the target order. The kitchen
            // receives this as the order the guest items moved into.
            var newOrderKitchen = new KitchenUIOrder(moveResult.Value.TargetOrderId, kitchenData.TableModelId,
                                kitchenData.TableTitle, kitchenData.Comment, moveResult.Value.ToOrderNumber, false, false,
                                    DateTime.Now, OrderType.OpenTable);

            // FromOrderId comes from the request. Both the updated and the new items are converted
            // to kitchen positions before the event is sent.
            await _notificationManager.GuestItemsChangedTable(new KitchenGuestItemChangedTableEvent
            {
                FromOrderId = movingGuestItemIntoNewOrderRequest.FromTableOrderId,
                KitchenOrder = newOrderKitchen,
                MovedOrderItems = await _dbContext.ToKitchenPositions(moveResult.Value.UpdatedOrderItems),
                NewOrderItems = await _dbContext.ToKitchenPositions(moveResult.Value.NewOrderItems)
            });

            return moveResult;
        }

        /// <summary>
        /// The union runs in a transaction. After the commit the table is reloaded, the main order
        /// is read back for the response, and the kitchen gets a ticket and a union event.
        /// </summary>
        public async Task<ResultWithError<OrderWithRemovedOrderItemDto, CreatedOrUpdatedErrorResult>> UnionTables(UnionTablesRequest unionTablesRequest, int workerId)
        {
            var result = new ResultWithError<TableUnionedResult, CreatedOrUpdatedErrorResult>();

            using (var transaction = await _dbContext.Database.BeginTransactionAsync())
            {
                try
                {
                    // InstantlyCompleteOrder is forced to false, as in InvalidateRequestIfQuavono,
                    // because instant completion breaks Quavono order creation.
                    unionTablesRequest.UpdateOrderDto.InstantlyCompleteOrder = false; // создание рахмат заказа сломается если InstantlyCompleteOrder будет true
                    // The union service gets the request with InstantlyCompleteOrder already
                    // forced to false.
                    result = await _orderOperationService.UnionTables(unionTablesRequest, workerId);

                    if (!result.IsSuccess)
                    {
                        return ResultWithError<OrderWithRemovedOrderItemDto, CreatedOrUpdatedErrorResult>.CreateFail(result.ErrorCode, result.Message, result.ErrorData);
                    }

                    await transaction.CommitAsync();
                }
                catch (Exception exc)
                {
                    _logger.LogError(exc, "Error while union table orders");
                    await transaction.RollbackAsync();
                    return ResultWithError<OrderWithRemovedOrderItemDto, CreatedOrUpdatedErrorResult>.CreateFail(Constants.SomethingWentWrong, null, null);
                }
            }

            await _notificationManager.ReloadTable(unionTablesRequest.TableId);

            // The response is the main order as read after the commit, not the union service's own
            // result.
            var preparedOrder = await _orderGetService.GetOrderById(result.Value.MainOrderId);

            await PrintKitchenPosition(result.Value.OrderKitchenData);

            var kitchenOrder = new KitchenUIOrder(result.Value.MainOrderId, result.Value.OrderKitchenData.TableModelId,
                result.Value.OrderKitchenData.TableTitle, result.Value.OrderKitchenData.Comment, result.Value.OrderKitchenData.OrderNumber,
                false, false, DateTime.Now, OrderType.OpenTable);

            // Kitchen positions are read for the main order after the union, so they include the
            // items merged in from the other orders.
            var kitchenItems = await _orderGetService.GetGetUIKitchenPositionsByOrderId(kitchenOrder.OrderId);

            var tableUnionedResult = new KitchenTableUnionedEvent()
            {
                UnionedOrdersIdList = result.Value.UnionedOrdersIdList,
                KitchenOrder = kitchenOrder,
                KitchenItems = kitchenItems
            };
            await _notificationManager.KitchenTableUnioned(tableUnionedResult);

            return ResultWithError<OrderWithRemovedOrderItemDto, CreatedOrUpdatedErrorResult>.CreateSuccess(preparedOrder);
        }

        /// <summary>
        /// The separation runs in a transaction. One event then carries the reset order and the
        /// tables to reset, free and keep unioned. The response returns only ResetOrder.
        /// </summary>
        public async Task<Result<SeparateUnionedResponse>> SeparateUnionedTables(SeparateUnionedTableDto separateUnionedTableDto, int workerId)
        {
            var result = new Result<SeparateUnionedTableResult>();

            using (var transaction = await _dbContext.Database.BeginTransactionAsync())
            {
                try
                {
                    result = await _orderOperationService.SeparateUnionedTables(separateUnionedTableDto, workerId);

                    if (!result.IsSuccess)
                    {
                        return Result<SeparateUnionedResponse>.CreateFail(result.ErrorCode, result.Message);
                    }

                    await transaction.CommitAsync();
                }
                catch (Exception exc)
                {
                    _logger.LogError(exc, "Error while separate unioned tables orders");
                    await transaction.RollbackAsync();
                    return Result<SeparateUnionedResponse>.CreateFail(Constants.SomethingWentWrong);
                }
            }

            await _notificationManager.UnionedTableSeparated(new UnionedTableSeparatedEvent(separateUnionedTableDto.OrderId,
                                                                                            result.Value.ResetOrder,
                                                                                            result.Value.TablesIdShouldBeReset,
                                                                                            result.Value.TablesIdShouldBeSetToFree,
                                                                                            result.Value.UnionedTablesIdList));

            return Result<SeparateUnionedResponse>.CreateSuccess(new SeparateUnionedResponse()
            {
                ResetOrder = result.Value.ResetOrder
            });
        }

        /// <summary>
        /// After the commit the kitchen first learns which items left the original order. Each
        /// newly created guest order is then announced. Finally either the created or the updated
        /// main response is printed and notified, and the table is marked split.
        /// </summary>
        public async Task<ResultWithError<OrderWithRemovedOrderItemDto, CreatedOrUpdatedErrorResult>> SplitOrderBetweenGuests(SplitOrderBetweenGuestsRequest movingGuestItemIntoNewOrderRequest, int workerId)
        {

            var result = new ResultWithError<OrderSplittedByGuestsResult, CreatedOrUpdatedErrorResult>();
            using (var transaction = await _dbContext.Database.BeginTransactionAsync())
            {
                try
                {
                    result = await _orderOperationService.SplitOrderBetweeenGuests(movingGuestItemIntoNewOrderRequest, workerId);
                    if (!result.IsSuccess)
                    {
                        return ResultWithError<OrderWithRemovedOrderItemDto, CreatedOrUpdatedErrorResult>.CreateFail(result.ErrorCode, result.Message, result.ErrorData);
                    }

                    await transaction.CommitAsync();
                }
                catch (Exception exc)
                {
                    _logger.LogError(exc, "Ошбика при разделение заказа по гостям");
                    await transaction.RollbackAsync();
                    return ResultWithError<OrderWithRemovedOrderItemDto, CreatedOrUpdatedErrorResult>.CreateFail(Constants.SomethingWentWrong, null, null);
                }
            }

            await _notificationManager.NotifyKitchenOrderSplitted(new KitchenOrderItemRemovedAfterSplittedGuestEvent()
            {
                OrderId = result.Value.Order.OrderId,
                OrderItemsIdList = result.Value.RemovedOrderItemsIdList
            });

            // Each new guest order gets only a kitchen change notice, with isNewOrder true. No
            // ticket is printed and no TV notice is sent for these.
            foreach (var createdOrder in result.Value.NewCreatedOrders)
            {
                var orderItemChanging = new OrderItemChangingEntityModel(createdOrder.OrderId,
                    createdOrder.TableModelId,
                    createdOrder.OrderNumber,
                    createdOrder.Total,
                    createdOrder.CreatedAt,
                    createdOrder.OrderType,
                    workerId,
                    true,
                    movingGuestItemIntoNewOrderRequest.UpdateOrderDto.CommentToKitchen,
                    false);

                await _notificationManager.NotifyKitchenDesktopOrderCreatedOrUpdated(new OrderItemChangingEntity(orderItemChanging), OrderItemContainer.Create(createdOrder.OrderItems), workerId);
            }

            // When the split produced a created order, it is printed and fully notified, including
            // the TV. Otherwise the updated order is printed and notified, with its IsCompleted
            // flag deciding the completed notice.
            if (result.Value.OrderCreatedResponse != null)
            {
                var createdOrder = result.Value.OrderCreatedResponse;

                var kitchenOrderData = new OrderKitchenData(
                    createdOrder.CreatedAt,
                    movingGuestItemIntoNewOrderRequest.UpdateOrderDto.CommentToKitchen,
                    createdOrder.OrderNumber,
                    createdOrder.WorkerCreatedName,
                    createdOrder.WorkerCreatedName,
                    createdOrder.TableTitle,
                    createdOrder.HallTitle,
                    createdOrder.TableModelId,
                    createdOrder.OrderType,
                    createdOrder.OrderItems);

                await PrintKitchenPosition(kitchenOrderData);

                await HandleNotification(createdOrder,
                    OrderItemContainer.Create(createdOrder.OrderItems),
                    createdOrder.CreatedAt,
                    createdOrder.WorkerCreatedId,
                    true,
                    false,
                    movingGuestItemIntoNewOrderRequest.UpdateOrderDto.CommentToKitchen,
                    Enumerable.Empty<int>());
            }
            else
            {
                var updatedOrder = result.Value.OrderUpdatedResponse;
                var kitchenOrder = result.Value.OrderUpdatedResponse.KitchenDataFromUpdatedResponse(DateTime.Now, movingGuestItemIntoNewOrderRequest.UpdateOrderDto.CommentToKitchen);
                await PrintKitchenPosition(kitchenOrder);

                await HandleNotification(updatedOrder,
                    updatedOrder.OrderItemContainer!,
                    DateTime.Now,
                    workerId,
                    false,
                    updatedOrder.IsCompleted,
                    movingGuestItemIntoNewOrderRequest.UpdateOrderDto.CommentToKitchen,
                    Enumerable.Empty<int>());
            }

            // Sent last, after every kitchen notice, with the split table's id.
            await _notificationManager.TableSplitted(new OrderSpittedDto(result.Value.TableId));

            return ResultWithError<OrderWithRemovedOrderItemDto, CreatedOrUpdatedErrorResult>.CreateSuccess(result.Value.Order);
        }

        /// <summary>
        /// Runs without a transaction. The checks run in order: the order exists, it is awaiting an
        /// empty table, the table has no active order, and the table is not deleted. Only then is
        /// the flag cleared and the table reloaded.
        /// </summary>
        public async Task<Result> ReleaseAwaitingOrder(int orderId, int workerId)
        {
            var order = await _dbContext.Orders.FirstOrDefaultAsync(t => t.Id == orderId);

            if (order == null)
            {
                return Result.CreateFail(Constants.EntityNotFound);
            }

            if (!order.AwaitingEmptyTable)
            {
                return Result.CreateFail(Constants.UnableReleaseAwaitingOrder_CurrentOrderIsNotAwaiting);
            }

            var tableData = await _tableOrderService.GetTableOrder(order.TableModelId.Value);

            if (tableData.HasOrder)
            {
                return Result.CreateFail(Constants.UnableReleaseAwaitingOrder_TableHasActiveOrder);
            }

            // Checks the IsDeleted flag of the table row only.
            var hallOrTableIsDeleted = await _dbContext.Tables.AnyAsync(t => t.Id == tableData.TableModelId && t.IsDeleted);

            if (hallOrTableIsDeleted)
            {
                return Result.CreateFail(Constants.UnableReleaseAwaitingOrder_TableOrHallDeleted);
            }

            // Clearing AwaitingEmptyTable is the only change saved, and the reload notification
            // follows it.
            order.AwaitingEmptyTable = false;
            await _dbContext.SaveChangesAsync();

            await _notificationManager.ReloadTable(order.TableModelId.Value);

            return Result.Success;
        }

        /// <summary>
        /// The transfer is written first and the target table's busy state is checked afterwards. A
        /// busy table returns without a commit, so disposal drops the transfer.
        /// </summary>
        public async Task<Result> TransferOrderItemsToAnotherOrder(TransferOrderItemsToAnotherTableDto transferOrderItemsToAnotherTableDto, int originalOrderId, int workerId)
        {
            using (var transaction = await _dbContext.Database.BeginTransactionAsync())
            {
                try
                {
                    var transferResult = await _orderOperationService.TransferOrderItemToAnotherOrders(transferOrderItemsToAnotherTableDto, originalOrderId, workerId);

                    if (!transferResult.IsSuccess)
                    {
                        // The transfer service's failure is returned as it is, with no commit.
                        return transferResult;
                    }

                    if (_tableStateProvider.IsBusy(transferOrderItemsToAnotherTableDto.ToTableId))
                    {
                        return Result.CreateFail(Constants.TableBussy);
                    }

                    await transaction.CommitAsync();
                }
                catch (Exception exc)
                {
                    _logger.LogError(exc, "Ошбика при переносе блюда на другой заказ");
                    await transaction.RollbackAsync();
                    return Result.CreateFail(Constants.SomethingWentWrong);
                }
            }

            // Only the target table is reloaded after the commit.
            await _notificationManager.ReloadTable(transferOrderItemsToAnotherTableDto.ToTableId);

            return Result.Success;
        }

        /// <summary>
        /// A pass-through to the operation service with no transaction or notification here.
        /// </summary>
        public async Task<Result> SetDiscount(SetDiscountDto setDiscountDto, int orderId, int workerId)
        {
            var discountResult = await _orderOperationService.SetDiscount(setDiscountDto, orderId, workerId);
            return discountResult;
        }

        /// <summary>
        /// Skips silently without a non-blank customer phone or a worker id. The same
        /// completed-order template is used for both create and update.
        /// </summary>
        private void HandleSmsNotification(IOrderResponse orderResponse, int? workerId)
        {
            if (string.IsNullOrWhiteSpace(orderResponse.CustomerPhoneNumber) || !workerId.HasValue)
            {
                return;
            }

            // Total is truncated toward zero before formatting, so 1234.99 is sent as "1234".
            var parameters = new Dictionary<string, string>()
            {
                ["OrderNumber"] = orderResponse.OrderNumber,
                ["Total"] = Math.Truncate(orderResponse.Total).ToString("0")
            };

            // Queued in the background, with the worker and order ids passed alongside the
            // template parameters.
            _smsService.SendTemplateInBackground(SmsTemplateType.InformationOfOrderIsCompleted, orderResponse.CustomerPhoneNumber, parameters, workerId.Value, orderResponse.OrderId);
        }
    }
}
