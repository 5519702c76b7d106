/*
 * Receives orders from a call center and turns them into local orders: it creates, updates and
 * cancels them, and handles acceptance and courier completion. CreateOrder and UpdateOrder share
 * one lock and open a database transaction. Each checks a memory cache keyed by the request's
 * idempotency id, runs the inner logic and records the outcome in ExternalWaitingOrderStore. It
 * then commits, caches and notifies, or rolls back. The creation path first loads unknown products
 * from the synchronization API. Update and cancel compare the stored applied version with the
 * request's version and reject older requests.
 */
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using Telvidor.Printing.Services;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using TelviDor.Synchronization.Api.Contracts;
using TelviDor.WebApi.Builders;
using TelviDor.WebApi.Extenstions;
using TelviDor.WebApi.Hubs;
using TelviDor.WebApi.Models;
using TelviDor.WebApi.Models.Request;
using TelviDor.WebApi.Stores;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Quartz;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.FoodPoint
{
    /// <summary>
    /// Takes call-center requests and turns them into local orders. For creates and updates it
    /// builds or changes the order, reserves stock, assigns the order number, prints the kitchen
    /// ticket and sends notifications.
    /// </summary>
    public class CallCenterOrderReciever : ICallCenterOrderHandler
    {
        /// <summary>
        /// Static, so it is shared by every instance: creates and updates from all requests run one
        /// at a time in the process.
        /// </summary>
        private static SemaphoreSlim _slim = new SemaphoreSlim(1);
        /// <summary>
        /// A separate static lock for cancellations, so a cancel can run while a create or update
        /// holds the other lock.
        /// </summary>
        private static SemaphoreSlim _cancelSlim = new SemaphoreSlim(1);
        private readonly TelviDorDbContext _dbContext;
        /// <summary>
        /// Receives the outcome of each create, update and cancel, success or failure, with the
        /// request's version.
        /// </summary>
        private readonly ExternalWaitingOrderStore _externalWaitingOrderStore;
        private readonly Microsoft.Extensions.Logging.ILogger<CallCenterOrderReciever> _logger;
        private readonly ISynchronizationApiClient _synchronizationApiClient;
        private readonly IWebEvnovikMenuService _webEvnovikMenuService;
        private readonly IOrderUpdateService _orderUpdateService;
        private readonly ICallCenterOrderBuilder _callCenterOrderBuilder;
        private readonly IStockService _stockService;
        private readonly IWarehouseStockService _warehouseStockService;
        private readonly IOrderNumberProvider _orderNumberProviderService;
        private readonly IOrderCompleteManager _orderCompleteManager;
        private readonly IHubContext<CommonHub> _hubContext;
        private readonly IKitchenPrintService _kitchenPrintService;
        private readonly INotificationManager _notificationManager;
        private readonly IPaymentTransactionService _paymentTransactionService;
        /// <summary>
        /// Holds idempotency entries for one hour: the result DTO for creates and updates, and the
        /// id itself for cancels.
        /// </summary>
        private readonly IMemoryCache _memoryCache;

        public CallCenterOrderReciever(TelviDorDbContext dbContext, ExternalWaitingOrderStore externalWaitingOrderStore, Microsoft.Extensions.Logging.ILogger<CallCenterOrderReciever> logger,
            ISynchronizationApiClient synchronizationApiClient,
            IWebEvnovikMenuService webEvnovikMenuService,
            IOrderUpdateService orderUpdateService,
            ICallCenterOrderBuilder callCenterOrderBuilder,
            IStockService stockService,
            IWarehouseStockService warehouseStockService,
            IOrderNumberProvider orderNumberProviderService,
            IOrderCompleteManager orderCompleteManager,
            IHubContext<CommonHub> hubContext,
            IKitchenPrintService kitchenPrintService,
            INotificationManager orderChangingManager,
            IPaymentTransactionService paymentTransactionService,
            IMemoryCache memoryCache)
        {
            _dbContext = dbContext;
            _externalWaitingOrderStore = externalWaitingOrderStore;
            _logger = logger;
            _synchronizationApiClient = synchronizationApiClient;
            _webEvnovikMenuService = webEvnovikMenuService;
            _orderUpdateService = orderUpdateService;
            _callCenterOrderBuilder = callCenterOrderBuilder;
            _stockService = stockService;
            _warehouseStockService = warehouseStockService;
            _orderNumberProviderService = orderNumberProviderService;
            _orderCompleteManager = orderCompleteManager;
            _hubContext = hubContext;
            _kitchenPrintService = kitchenPrintService;
            _notificationManager = orderChangingManager;
            _paymentTransactionService = paymentTransactionService;
            _memoryCache = memoryCache;
        }

        /// <summary>
        /// Returns a success holding the order DTO. On a lock timeout, a caught exception or a
        /// failed inner step it returns a fail, and the transaction is rolled back.
        /// </summary>
        public async Task<Result<ExternalOrderDto>> CreateOrder(OrderFromCallCenter orderFromCallCenter)
        {
            // Waits at most 30 seconds for the shared lock and fails if it is not acquired.
            if (!await _slim.WaitAsync(TimeSpan.FromSeconds(30)))
            {
                return Result<ExternalOrderDto>.CreateFail("Ошибка при создании заказа");
            }
            _logger.LogInformation("Call center create order request {Body}", JsonConvert.SerializeObject(orderFromCallCenter));
            using var transaction = await _dbContext.Database.BeginTransactionAsync();
            try
            {
                // The cache is checked before the database, so a repeated request returns its
                // earlier result instead of failing on the duplicate OnlineOrderId, and is not
                // printed or notified again.
                var existedIdempotentResult = _memoryCache.Get<ExternalOrderDto>(orderFromCallCenter.IdempotencyId);
                if (existedIdempotentResult is not null)
                {
                    return Result<ExternalOrderDto>.CreateSuccess(existedIdempotentResult);
                }

                var operationResult = await CreateOrderInner(orderFromCallCenter);
                // On failure an empty DTO is used, so the store entry gets that DTO's default id
                // and order number along with the error code and message.
                var dto = operationResult.IsSuccess ? operationResult.Value : new ExternalOrderDto();

                // This runs before the commit and on both outcomes, so the store learns about
                // failed attempts too.
                _externalWaitingOrderStore.AddOrder(dto.Id, orderFromCallCenter.Id, dto.OrderNumber,
                    EOrderType.CallCenter,
                    operationResult.IsSuccess, operationResult.ErrorCode, operationResult.Message, orderFromCallCenter.Version);

                if (!operationResult.IsSuccess)
                {
                    await transaction.RollbackAsync();
                    _logger.LogError(operationResult.Message);
                    return operationResult;
                }

                // Payment transactions for an order that was already closed are written inside the
                // same transaction, so a later exception rolls them back together with the order.
                if (operationResult.Value.IsClosed)
                {
                    await _paymentTransactionService.CreateOrderPaymentTransactionsAsync(operationResult.Value.Id);
                }

                var externalOrder = operationResult.Value;

                await transaction.CommitAsync();

                // The result is cached only after a successful commit, keyed by the idempotency id
                // for one hour. A repeat within that hour returns the same DTO without touching
                // the database.
                _memoryCache.Set(orderFromCallCenter.IdempotencyId, operationResult.Value, TimeSpan.FromHours(1));
                // The kitchen print and the kitchen and TV notifications in CreateNewOrderInner go
                // out before this commit. They have already been sent even if the commit or a
                // later step fails.
                await NotifyOrderCommitted(externalOrder);
                return operationResult;
            }
            catch (Exception ex)
            {
                // The idempotency cache was not set on this path, so a retry with the same id runs
                // the whole creation again.
                await transaction.RollbackAsync();
                _logger.LogError(ex, "Ошибка при создании кол центр заказа");
                return Result<ExternalOrderDto>.CreateFail("Ошибка при создании заказа");
            }
            finally
            {
                // Release is in finally, so the lock is freed on every path that acquired it,
                // including the early cache return.
                _slim.Release();
            }
        }

        /// <summary>
        /// Sends the print message and the notification of a committed order; a failure in those
        /// is only logged.
        /// </summary>
        private async Task NotifyOrderCommitted(ExternalOrderDto externalOrder)
        {
            try
            {
                // Clients in the "ExternalOrderGroup" group get a PrintOrder message carrying the
                // local order id.
                await _hubContext.Clients.Group("ExternalOrderGroup").SendAsync("PrintOrder", new PrintOrderRequest(externalOrder.Id));
                await _notificationManager.NotifyNewExternalOrder(externalOrder);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error while sending call center order notifications");
            }
        }

        /// <summary>
        /// Refuses a second local order for the same online order id. Otherwise it makes sure the
        /// products exist locally and builds the order. UpdateOrderInner also calls this when it
        /// finds no local order.
        /// </summary>
        private async Task<Result<ExternalOrderDto>> CreateOrderInner(OrderFromCallCenter orderFromCallCenter)
        {
            var orderIsExist = await _dbContext.Orders.AnyAsync(x => x.OnlineOrderId == orderFromCallCenter.Id);

            if (orderIsExist)
            {
                return Result<ExternalOrderDto>.CreateFail("Unable update order");
            }

            // Missing products are fetched before the builder runs. A failed fetch is only logged,
            // so building still goes ahead.
            await ValidateProducts(orderFromCallCenter);
            var result = await CreateNewOrderInner(orderFromCallCenter);
            return result;
        }

        /// <summary>
        /// Builds the entity, reserves stock and assigns a number. It then saves the order to get
        /// its id, prints the kitchen ticket and notifies, and returns the DTO. Everything runs
        /// inside the caller's transaction.
        /// </summary>
        private async Task<Result<ExternalOrderDto>> CreateNewOrderInner(OrderFromCallCenter orderFromCallCenter)
        {
            var buildOrderResult = await _callCenterOrderBuilder.BuildFromCallCenterOrder(orderFromCallCenter);
            if (!buildOrderResult.IsSuccess)
            {
                return Result<ExternalOrderDto>.CreateFail(buildOrderResult.Message);
            }

            var order = buildOrderResult.Value;
            // Only reservations are passed; the second sequence, the items to release, is empty
            // because the order is new.
            var stockOperationResult = await _warehouseStockService.ReserveProductsAsync(order.OrderItems.Select(t => new Telvidor.Application.Contract.Models.StockModel(t)), Enumerable.Empty<Telvidor.Application.Contract.Models.StockModel>());
            // An exception raised from here reaches the catch in CreateOrder, which rolls back the
            // transaction.
            stockOperationResult.ThrowIfFail();

            // The number is taken after a successful reservation, so a build or stock failure does
            // not use one up.
            order.OrderNumber = await _orderNumberProviderService.GetOrderNumber(order.OrderType);

            _dbContext.Orders.Add(order);
            // This save gives the order its database id, which the kitchen data, the DTO and the
            // stock outcome below rely on.
            await _dbContext.SaveChangesAsync();

            // The worker is matched by ArticulId against the request's WorkerCreatedId. If none
            // matches, the worker name and id passed on below are null.
            var dbOrder = await _dbContext.Workers
                .Select(t => new { t.Name, t.ArticulId, t.Id })
                .FirstOrDefaultAsync(x => x.ArticulId == orderFromCallCenter.WorkerCreatedId);

            var orderItems = await order.OrderItems.EnsureFromOrderItems(_dbContext);

            var kitchenOrderData = new Telvidor.Application.Contract.Models.Common.OrderKitchenData(order.Created, orderFromCallCenter.CommentToKitchen,
                order.OrderNumber, dbOrder?.Name, dbOrder?.Name, "", "",
                0, order.OrderType, orderItems);

            var printModel = await _dbContext.GenerateKitchenModel(kitchenOrderData);
            var container = Telvidor.Application.Contract.Models.OrderItemContainer.Create(orderItems);
            var orderItemChangingEntity = new OrderItemChangingEntity(order, isNewOrder: true, orderFromCallCenter.CommentToKitchen);

            _kitchenPrintService.Print(printModel);
            await _notificationManager.NotifyKitchenDesktopOrderCreatedOrUpdated(orderItemChangingEntity, container, dbOrder?.Id);

            var externalOrder = new ExternalOrderDto()
            {
                CustomerAddress = orderFromCallCenter.CustomerAddress,
                CustomerPhoneNumber = orderFromCallCenter.PhoneNumber,
                Id = order.Id,
                OrderNumber = order.OrderNumber,
                Total = order.Total,
                CreatedAt = order.Created,
                Status = order.OrderStatus,
                OrderType = order.OrderType,
                DeliveryPrice = order.DeliverPrice,
                PaymentStatus = order.ExternalPaymentStatus,
                ExternalOrderType = order.ExternalOrder,
                ExternalName = order.ExternalName,
                IsClosed = order.IsClosed()
            };

            await _notificationManager.NotifyTvNewOrder(new OrderForTvRequest(order.Created, order.OrderNumber, order.Id, false, order.OrderType));
            // A Closed time other than DateTime.MinValue marks the order as closed at creation, so
            // stock is written off for it at once.
            if (order.Closed != DateTime.MinValue)
            {
                await _stockService.MakeOutcomeByOrderId(order.Id);
            }

            return Result<ExternalOrderDto>.CreateSuccess(externalOrder);
        }

        /// <summary>
        /// Follows the same lock, transaction, cache, store and commit sequence as CreateOrder, but
        /// runs UpdateOrderInner. Its error messages refer to changing an order.
        /// </summary>
        public async Task<Result<ExternalOrderDto>> UpdateOrder(OrderFromCallCenter orderFromCallCenter)
        {
            if (!await _slim.WaitAsync(TimeSpan.FromSeconds(30)))
            {
                return Result<ExternalOrderDto>.CreateFail("Ошибка при изменении заказа");
            }
            using var transaction = await _dbContext.Database.BeginTransactionAsync();
            try
            {
                _logger.LogInformation("Call center update order request {Body}", JsonConvert.SerializeObject(orderFromCallCenter));
                // A repeat of an earlier successful update, or of a create with the same
                // idempotency id, returns the cached DTO unchanged.
                var existedIdempotentResult = _memoryCache.Get<ExternalOrderDto>(orderFromCallCenter.IdempotencyId);
                if (existedIdempotentResult is not null)
                {
                    return Result<ExternalOrderDto>.CreateSuccess(existedIdempotentResult);
                }

                var operationResult = await UpdateOrderInner(orderFromCallCenter);
                var dto = operationResult.IsSuccess ? operationResult.Value : new ExternalOrderDto();

                _externalWaitingOrderStore.AddOrder(dto.Id, orderFromCallCenter.Id, dto.OrderNumber, EOrderType.CallCenter,
                    operationResult.IsSuccess, operationResult.ErrorCode, operationResult.Message, orderFromCallCenter.Version);

                if (!operationResult.IsSuccess)
                {
                    _logger.LogError("Error while update order ErrorCode: {ErrorCode} , Message: {ErrorMessage}", operationResult.ErrorCode, operationResult.Message);
                    await transaction.RollbackAsync();
                    return operationResult;
                }

                var externalOrder = operationResult.Value;

                await transaction.CommitAsync();
                // Cached before the hub message and notifications; a failure in those is only
                // logged, so the committed update is still reported as a success.
                _memoryCache.Set(orderFromCallCenter.IdempotencyId, operationResult.Value, TimeSpan.FromHours(1));
                await NotifyOrderCommitted(externalOrder);
                return operationResult;
            }
            catch (Exception ex)
            {
                // As with creation, nothing is cached on failure, so a retry with the same
                // idempotency id is processed again.
                await transaction.RollbackAsync();
                _logger.LogError(ex, "Ошибка при изменении кол центр заказа");
                return Result<ExternalOrderDto>.CreateFail("Ошибка при изменении заказа");
            }
            finally
            {
                _slim.Release();
            }
        }

        /// <summary>
        /// Applies a call-center change to the local order with the same online id, or creates the
        /// order if there is none. The request is turned into an UpdateOrderDto for
        /// IOrderUpdateService, and the result is printed and notified.
        /// </summary>
        private async Task<Result<ExternalOrderDto>> UpdateOrderInner(OrderFromCallCenter orderFromCallCenter)
        {
            var dbOrder = await _dbContext.Orders.AsNoTracking()
                .Select(t => new
                {
                    t.Id,
                    t.OnlineOrderId,
                    t.LastAppliedVersion
                })
                .FirstOrDefaultAsync(x => x.OnlineOrderId == orderFromCallCenter.Id);

            if (dbOrder == null)
            {
                // An update for an unknown online order becomes a creation, with its duplicate
                // check and product loading.
                return await CreateOrderInner(orderFromCallCenter);
            }

            // Only strictly older versions are rejected. With a stored version of 5, a request
            // with version 4 fails with UnableUpdateCallCenterOrder_OrderIsModified, while 5 or 6
            // goes ahead.
            if (dbOrder.LastAppliedVersion > orderFromCallCenter.Version)
            {
                _logger.LogError("Unable update call center order with local order id {OrderId} db.Version:{StockVersion} requestVersion {DtoVersion}", dbOrder.Id, dbOrder.LastAppliedVersion, orderFromCallCenter.Version);
                return Result<ExternalOrderDto>.CreateFail(Constants.UnableUpdateCallCenterOrder_OrderIsModified, "Закз был изменен");
            }

            var worker = await _dbContext.Workers
                .Select(t => new { t.Name, t.ArticulId, t.Id })
                .FirstOrDefaultAsync(x => x.ArticulId == orderFromCallCenter.WorkerCreatedId);

            var productsArticulId = orderFromCallCenter.OrderItems.Select(t => t.ProductId).ToList();
            var products = await _dbContext.Products
                .Where(t => productsArticulId.Contains(t.ArticulId))
                .Select(t => new { t.Id, t.ArticulId })
                .ToListAsync();
            // GroupBy keeps one local id per articul, the first found, so two products sharing an
            // articul do not break ToDictionary.
            var productArticulToLocalId = products.GroupBy(t => t.ArticulId).ToDictionary(t => t.Key, t => t.First().Id);

            // Only the fields TryMapOrderItem compares or copies are loaded: id, price, product,
            // count and group number.
            var dbOrderItems = await _dbContext.OrderItems
                .AsNoTracking()
                .Where(t => t.OrderId == dbOrder.Id)
                .Select(t => new OrderItem()
                {
                    Id = t.Id,
                    Price = t.Price,
                    ProductId = t.ProductId,
                    Count = t.Count,
                    GroupNumber = t.GroupNumber
                })
                .ToListAsync();

            // Maps every payment method's GuidId to its local id. The dictionary later converts
            // the request's payment method ids.
            var existedPaymentMethod = await _dbContext.PaymentMethods
                .Select(t => new
                {
                    t.GuidId,
                    t.Id
                }).ToDictionaryAsync(t => t.GuidId, t => t.Id);

            // All current payments of the order are sent as canceled. The request's payments then
            // replace them in full rather than being merged.
            var oldOrderPaymentsIds = await _dbContext.OrderPayments
                .Where(t => t.OrderId == dbOrder.Id)
                .Select(t => t.Id)
                .ToListAsync();

            // Checked before the DTO is built because the OrderPayments mapping below indexes the
            // dictionary directly and would throw on an unknown method.
            foreach (var op in orderFromCallCenter.OrderPayments)
            {
                var existed = existedPaymentMethod.ContainsKey(op.PaymentMethodGuidId);
                if (!existed)
                {
                    return Result<ExternalOrderDto>.CreateFail($"Payment method with id {op.PaymentMethodGuidId} not found");
                }
            }

            // Same reason for products: TryMapOrderItem indexes productArticulToLocalId directly.
            // This path does not call ValidateProducts, so unknown products fail here instead of
            // being fetched.
            foreach (var orderItem in orderFromCallCenter.OrderItems)
            {
                var existed = productArticulToLocalId.ContainsKey(orderItem.ProductId);
                if (!existed)
                {
                    return Result<ExternalOrderDto>.CreateFail($"Product with id {orderItem.ProductId} not found");
                }
            }

            var dto = new UpdateOrderDto()
            {
                CanceledPaymentsIdList = oldOrderPaymentsIds,
                CommentToCheque = orderFromCallCenter.CommentToCheque,
                CommentToKitchen = orderFromCallCenter.CommentToKitchen,
                CustomerOrderDto = new CustomerOrderDto()
                {
                    CustomerAddress = orderFromCallCenter.CustomerAddress,
                    CustomerPhoneNumber = orderFromCallCenter.PhoneNumber,
                    DeliveryPrice = orderFromCallCenter.DeliverPrice
                },
                DeliveryPriceIncluded = true,
                DiscountAmount = orderFromCallCenter.DiscountAmount,
                DeliverPrice = orderFromCallCenter.DeliverPrice,
                DiscountPercent = orderFromCallCenter.DiscountPercent,
                FromCompleteViewModel = true,
                IdempotencyId = orderFromCallCenter.IdempotencyId,
                ItemTotal = orderFromCallCenter.OrderItems.Sum(t => t.Price * t.Count),
                OrderType = orderFromCallCenter.OrderType,
                OrderId = dbOrder.Id,
                Total = orderFromCallCenter.Total,
                TotalDiscount = orderFromCallCenter.TotalDiscount,
                InstantlyCompleteOrder = false,
                WorkerId = worker?.Id,
                ToTheDoor = orderFromCallCenter.ToTheDoor,
                OrderItems = TryMapOrderItem(productArticulToLocalId, dbOrderItems, orderFromCallCenter.OrderItems, worker?.Id).ToList(),
                OrderPayments = orderFromCallCenter.OrderPayments.Select(t => new PaymentOrderDto(0, dbOrder.Id, false, PaymentType.Credit, t.PaymentAmount, existedPaymentMethod[t.PaymentMethodGuidId], "", "")).ToList(),
                AppliedVersion = orderFromCallCenter.Version
            };

            var updateOperationResult = await _orderUpdateService.UpdateOrder(dto);
            if (!updateOperationResult.IsSuccess)
            {
                // For a stock shortage with item details, the message lists each short item on its
                // own line under a header. Any other failure passes the service's message through.
                // The error code is kept in both cases.
                var msg = string.Empty;
                if (updateOperationResult.ErrorCode == Constants.InsufficientProductStock
                    && updateOperationResult.ErrorData?.StockErrorDetail?.Items != null)
                {
                    var sb = new StringBuilder("Недостаточно на складе:\n");
                    foreach (var item in updateOperationResult.ErrorData?.StockErrorDetail?.Items)
                    {
                        sb.AppendLine(item.ToString());
                    }

                    msg = sb.ToString();
                }
                else
                {
                    msg = updateOperationResult.Message;
                }

                return Result<ExternalOrderDto>.CreateFail(updateOperationResult.ErrorCode, msg);
            }

            var updatedOrder = updateOperationResult.Value;
            // The kitchen ticket is built from the update response, timestamped now, and printed
            // before the caller commits.
            var resultModel = updatedOrder.KitchenDataFromUpdatedResponse(DateTime.Now, updatedOrder.CommentToKitchen);
            var printModel = await _dbContext.GenerateKitchenModel(resultModel);
            _kitchenPrintService.Print(printModel);

            var changingModel = new OrderItemChangingEntityModel(updatedOrder.OrderId,
                                                                 updatedOrder.TableModelId,
                                                                 updatedOrder.OrderNumber,
                                                                 updatedOrder.Total,
                                                                 DateTime.Now,
                                                                 updatedOrder.OrderType,
                                                                 worker?.Id,
                                                                 false,
                                                                 orderFromCallCenter.CommentToKitchen
            );

            await _notificationManager.NotifyKitchenDesktopOrderCreatedOrUpdated(new(changingModel), updatedOrder.OrderItemContainer, worker?.Id);
            // ExternalOrderType is set to CallCenter here instead of being read from the order.
            // IsClosed is left unset, so UpdateOrder creates no payment transactions.
            var externalOrderDto = new ExternalOrderDto()
            {
                CustomerAddress = orderFromCallCenter.CustomerAddress,
                CustomerPhoneNumber = orderFromCallCenter.PhoneNumber,
                Id = updatedOrder.OrderId,
                OrderNumber = updatedOrder.OrderNumber,
                Total = updatedOrder.Total,
                CreatedAt = updatedOrder.CreatedAt,
                Status = updatedOrder.Status,
                OrderType = updatedOrder.OrderType,
                DeliveryPrice = updatedOrder.DeliverPrice,
                PaymentStatus = updatedOrder.ExternalPaymentStatus,
                ExternalOrderType = ExternalOrderType.CallCenter
            };

            return Result<ExternalOrderDto>.CreateSuccess(externalOrderDto);
        }

        /// <summary>
        /// Pairs incoming items with existing order items that have the same local product, price
        /// and count, so unchanged lines keep their OrderItem id. Every other incoming item is
        /// returned without an id. Existing items with no match are left out of the result.
        /// </summary>
        private List<OrderitemDto> TryMapOrderItem(Dictionary<int, int> productArticulToLocalId,
            IEnumerable<OrderItem> dbOrderItems, IEnumerable<TelviDor.Synchronization.Api.Contracts.Models.CallCenterOrderItem> callCenterOrderItems, int? workerId)
        {

            var towMatchOrderItem = dbOrderItems.ToList();

            // Every returned item, matched or new, gets one group number: one past the highest
            // existing group, or 1 if the order has no items. Existing items in groups 1 and 2
            // give 3.
            var groupNumber = dbOrderItems.Any() ? dbOrderItems.Max(t => t.GroupNumber) + 1 : 1;
            var result = new List<OrderitemDto>();
            foreach (var ccItem in callCenterOrderItems)
            {
                var productId = productArticulToLocalId[ccItem.ProductId];
                // Matching needs exact price and count, so a line whose count changed from 1 to 2
                // is returned without its old id.
                var existedOrderItem = towMatchOrderItem.FirstOrDefault(x => x.ProductId == productId && x.Price == ccItem.Price && x.Count == ccItem.Count);
                if (existedOrderItem is not null)
                {
                    // A matched item is removed from the candidates so it pairs with only one
                    // incoming line. Given two identical existing items with ids 10 and 11 and one
                    // identical incoming line, the line gets id 10 and item 11 is left out.
                    towMatchOrderItem.Remove(existedOrderItem);
                    result.Add(new OrderitemDto()
                    {
                        OrderItemId = existedOrderItem.Id,
                        ProductId = productId,
                        Price = ccItem.Price,
                        Count = ccItem.Count,
                        Comment = ccItem.Comment,
                        GuestIdentity = 1,
                        GroupNumber = groupNumber,
                        Total = ccItem.Price * ccItem.Count,
                        WorkerPercent = ccItem.WorkerPercent,
                        UseInServicePercentage = ccItem.UseInServicePercentage,
                        WorkerId = workerId
                    });
                    continue;
                }

                result.Add(new OrderitemDto()
                {
                    ProductId = productId,
                    Price = ccItem.Price,
                    Count = ccItem.Count,
                    Comment = ccItem.Comment,
                    GuestIdentity = 1,
                    GroupNumber = groupNumber,
                    Total = ccItem.Price * ccItem.Count,
                    WorkerPercent = ccItem.WorkerPercent,
                    UseInServicePercentage = ccItem.UseInServicePercentage,
                    WorkerId = workerId
                });
            }

            return result;
        }

        /// <summary>
        /// Handles a cancel from the call center without returning a result. All errors are logged,
        /// and the outcome reaches the caller side only through ExternalWaitingOrderStore.
        /// </summary>
        public async Task CancelOrder(CallCenterOrderCanceledResponse cancelCallCenterOrder)
        {
            // Unlike create and update, this wait has no timeout.
            await _cancelSlim.WaitAsync();
            try
            {
                // A cache entry for this idempotency id means the cancel has already been handled,
                // so it is skipped.
                var exist = _memoryCache.Get<Guid>(cancelCallCenterOrder.IdempotencyId);
                if (exist != Guid.Empty)
                {
                    return;
                }

                // The id is recorded before the cancel runs, so a repeat with the same id within
                // the hour is skipped even if this attempt fails or throws.
                _memoryCache.Set(cancelCallCenterOrder.IdempotencyId, cancelCallCenterOrder.IdempotencyId, TimeSpan.FromHours(1));

                _logger.LogInformation("Try to cancel order with server id = {OrderServerId} and order number = {OrderNumber}",
                    cancelCallCenterOrder.OnlineOrderId, cancelCallCenterOrder.OrderNumber);
                await HandleCancelInner(cancelCallCenterOrder);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error while cancel callcenter order");
            }
            finally
            {
                _cancelSlim.Release();
            }
        }

        /// <summary>
        /// Finds the local order by online id and applies the version check. It syncs a paid status
        /// if needed, cancels through IOrderCompleteManager and records the result in the store. No
        /// transaction is opened here.
        /// </summary>
        private async Task<Result<OrderDtoResponse>> HandleCancelInner(CallCenterOrderCanceledResponse cancelCallCenterOrder)
        {
            var worker = await _dbContext.Workers.FirstOrDefaultAsync(w => w.ArticulId == cancelCallCenterOrder.WorkerId);
            var order = await _dbContext.Orders
                .AsNoTracking()
                .Include(t => t.OrderPayments)
                .ThenInclude(t => t.PaymentMethod)
                .FirstOrDefaultAsync(t => t.OnlineOrderId == cancelCallCenterOrder.OnlineOrderId);

            // A missing order is only logged; nothing is added to the store for it.
            if (order is null)
            {
                _logger.LogError("Order with id {OrderId} not found when try to cancel callcenter order", cancelCallCenterOrder.OnlineOrderId);
                return Result<OrderDtoResponse>.CreateFail();
            }

            // Same rule as for updates: a cancel older than the last applied version is refused,
            // and the refusal is recorded in the store with the request's version.
            if (order.LastAppliedVersion > cancelCallCenterOrder.Version)
            {
                _externalWaitingOrderStore.AddOrder(order.Id, cancelCallCenterOrder.OnlineOrderId, order.OrderNumber,
                    EOrderType.CallCenter, false, Constants.UnableUpdateCallCenterOrder_OrderIsModified, "Невозможно отменить заказ он был изменен", cancelCallCenterOrder.Version);
                _logger.LogError("Unable cancel call center order with local order id {OrderId} db.Version:{StockVersion} requestVersion {DtoVersion}",
                    order.Id, order.LastAppliedVersion, cancelCallCenterOrder.Version);
                return Result<OrderDtoResponse>.CreateFail(Constants.UnableUpdateCallCenterOrder_OrderIsModified, "Закз был изменен");
            }

            // The request reports the order as paid but the local order is not. The status is
            // updated and payments tied to that one payment method are removed before cancelling.
            if (cancelCallCenterOrder.ExternalPaymentStatus == ExternalPaymentStatus.Paid
                && order.ExternalPaymentStatus != ExternalPaymentStatus.Paid)
            {
                // The order was loaded without tracking, so it has to be attached for the status
                // change and the payment removal to be saved.
                _dbContext.Attach(order);
                order.ExternalPaymentStatus = ExternalPaymentStatus.Paid;
                _dbContext.OrderPayments.RemoveRange(order.OrderPayments.Where(t => t.PaymentMethod.GuidId == "C4AAD2B3-8D99-4BD2-9647-8806136556CF"));
                await _dbContext.SaveChangesAsync();
                // Clearing the tracker after the save keeps this attached order from being tracked
                // when the cancel manager loads the order again.
                _dbContext.ChangeTracker.Clear();
            }

            var operationResult = await _orderCompleteManager.CancelOrder(new CancelOrderDto(order.Id, worker?.Id, false, null, null));
            if (!operationResult.IsSuccess)
            {
                _logger.LogError("Unable cancel Order with server id : {OrderId} reasonCode:{ErrorCode}", cancelCallCenterOrder.OnlineOrderId, operationResult.ErrorCode);
            }
            else
            {
                _logger.LogInformation("Order with server id = {OrderServerId} and order number = {OrderNumber} canceled",
                    cancelCallCenterOrder.OnlineOrderId, cancelCallCenterOrder.OrderNumber);
            }

            // Recorded for both success and failure. The returned result is ignored by
            // CancelOrder.
            _externalWaitingOrderStore.AddOrder(order.Id, cancelCallCenterOrder.OnlineOrderId, order.OrderNumber, EOrderType.CallCenter,
                operationResult.IsSuccess, operationResult.ErrorCode, operationResult.Message, cancelCallCenterOrder.Version);

            return operationResult;
        }

        /// <summary>
        /// The id is matched against the order's ArticulId, not its local Id. A missing order gives
        /// a fail with no change.
        /// </summary>
        public async Task<Result<Order>> AcceptOrder(int orderId)
        {
            var order = await _dbContext.Orders.FirstOrDefaultAsync(x => x.ArticulId == orderId);
            if (order == null)
            {
                return Result<Order>.CreateFail();
            }

            order.OrderStatus = OrderStatus.Accepted;
            // Marks only OrderStatus as modified, so it is written even if change tracking did not
            // register the new value.
            _dbContext.Entry(order).Property(x => x.OrderStatus).IsModified = true;

            await _dbContext.SaveChangesAsync();

            return Result<Order>.CreateSuccess(order);
        }

        /// <summary>
        /// Records a courier's delivery: the order, matched by ArticulId, gets its delivery end
        /// time and a status change. The reported coordinates go onto its customer address. Both
        /// changes are saved together.
        /// </summary>
        public async Task<Result> CompleteOrder(CourierCompletedOrder courierCompletedOrder)
        {
            var order = await _dbContext.Orders.Include(x => x.CustomerAddress)
                .FirstOrDefaultAsync(x => x.ArticulId == courierCompletedOrder.OrderId);

            if (order is null)
            {
                return Result.Fail;
            }

            order.DeliverEnd = DateTime.Now;
            order.OrderStatus = OrderStatus.ForDelivery;

            var customerAddress = await _dbContext.CustomerAddresses.FirstOrDefaultAsync(x => x.Id == order.CustomerAddressId);
            // An address without a location gets a new one, so the coordinates can always be set.
            customerAddress.Location ??= new();
            customerAddress.Location.Latitude = courierCompletedOrder.Latitude;
            customerAddress.Location.Longitude = courierCompletedOrder.Longitude;

            _dbContext.Update(customerAddress);
            _dbContext.Update(order);
            await _dbContext.SaveChangesAsync();

            return Result.Success;
        }

        /// <summary>
        /// Fetches from the synchronization API any requested product articul missing locally and
        /// passes that menu to the menu service. If all products exist, nothing is fetched.
        /// </summary>
        private async Task ValidateProducts(OrderFromCallCenter orderFromCallCenter)
        {
            var productsIdList = orderFromCallCenter.OrderItems.Select(t => t.ProductId);
            // Only existing articul ids come back, in a set, so each request item can be checked
            // against it.
            var foundedProducts = _dbContext.Products
                .Where(x => productsIdList.Contains(x.ArticulId))
                .Select(t => t.ArticulId)
                .ToHashSet();

            // A set, so an articul repeated in the request is fetched only once.
            var productsForLoad = new HashSet<int>();

            foreach (var productId in productsIdList)
            {
                if (!foundedProducts.Contains(productId))
                {
                    _logger.LogWarning("Product with id {ProductId} not found and added to loaded list", productId);
                    productsForLoad.Add(productId);
                }
            }

            if (!productsForLoad.Any())
            {
                return;
            }

            try
            {
                var menu = await _synchronizationApiClient.GetMenuByProductsId(productsForLoad);
                await _webEvnovikMenuService.HandleWebEvnovikMenu(menu, false);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Что то пошло не так при попытке получить меню");
            }
        }
    }
}
