/*
 * Receives server-pushed messages over a SignalR client connection and routes each one, by method
 * name, to an application service. Catalog changes go straight to the injected CRUD handler.
 * Warehouse documents (transactions, movements, write-offs, inventories, incomes, semi-products)
 * follow a fixed path: apply the change locally, report the outcome back through
 * ISynchronizationWarehouseIncomeApiService, then flush queued data with ISynchronizationSender.
 * Order, aggregator, call and reset messages go to their own services. Results that local clients
 * need are rebroadcast through IHubContext<CommonHub>. Every handler builds its own
 * dependency-injection scope, because the connection lives longer than any scope.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Enumerations;
using TelviDor.Shared.Models;
using TelviDor.Shared.Request;
using TelviDor.Shared.Responses;
using TelviDor.Shared.Websocket;
using TelviDor.Synchronization.Api.Contracts.Interfaces;
using TelviDor.WebApi.Hubs;
using TelviDor.WebApi.HubClient;
using TelviDor.WebApi.Models;
using TelviDor.WebApi.Services;
using TelviDor.WebApi.Services.Activation;
using TelviDor.WebApi.Services.DeliveryAggregator;
using TelviDor.WebApi.Services.FoodPoint;
using TelviDor.WebApi.Services.SynchronizationServer;
using TelviDor.WebApi.Services.WebSocket.Handlers;
using TelviDor.WebApi.Stores;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace TelviDor.WebApi
{
    /// <summary>
    /// Wraps one HubConnection, which the base class exposes as Hub. All message subscriptions are
    /// made once, in the constructor, so an instance is fully wired as soon as it is built.
    /// </summary>
    public class SynchronizationHubClient : SignalRHubClientBase
    {
        /// <summary>
        /// Scoped services such as TelviDorDbContext are resolved from a fresh scope inside each
        /// handler, so nothing scoped is kept on this long-lived object between messages.
        /// </summary>
        private readonly IServiceScopeFactory _serviceScopeFactory;

        /// <summary>
        /// Reads the live state of the wrapped connection on every access, so callers always see
        /// the current value, not a cached one.
        /// </summary>
        public HubConnectionState State => Hub.State;

        /// <summary>
        /// Written only by HubClosed, which sets it to the local time at which the connection
        /// closed.
        /// </summary>
        public DateTime LastConnectedAt { get; set; }
        
        /// <summary>
        /// The initial count is 1, so only one call message is handled at a time. This keeps the
        /// check-then-set against the memory cache in SipuniCallHanlder from interleaving between
        /// two messages with the same id.
        /// </summary>
        private readonly SemaphoreSlim _sipuniSlim = new(1);
        
        /// <summary>
        /// The handler service is used only here, to bind the catalog subscriptions. It is not
        /// stored, so every later handler resolves its dependencies from _serviceScopeFactory.
        /// </summary>
        public SynchronizationHubClient(HubConnection connection,
            ISynchronizationWebsocketCRUDMessageHandler handlerService,
            IServiceScopeFactory serviceScopeFactory,
            ILogger<SynchronizationHubClient> logger) : base(connection, logger)
        {
            // Assigned before any subscription is made, because every instance handler below reads
            // this field when a message arrives.
            _serviceScopeFactory = serviceScopeFactory;
            // Each catalog entity has its own method name and payload type. The delegate is bound
            // directly to the injected handler, so these messages run without a scope created
            // here.
            Hub.On<WebsocketProduct>("ProductChanged", handlerService.HandleProduct);
            Hub.On<WebsocketCategory>("CategoryChanged", handlerService.HandleCategory);
            Hub.On<WebsocketWorker>("WorkerChanged", handlerService.HandleWorker);
            Hub.On<WebsocketIngredient>("IngredientChanged", handlerService.HandleIngredient);
            Hub.On<WebsocketUnitType>("UnitTypeChanged", handlerService.HandleUnitType);
            Hub.On<WebsocketRecipe>("RecipeChanged", handlerService.HandleRecipe);
            Hub.On<WebsocketProvider>("ProviderChanged", handlerService.HandleProvider);
            Hub.On<WebsocketIngredientCategory>("IngredientCategoryChanged", handlerService.HandleIngredientCategory);
            Hub.On<WebsocketAccount>("AccountChanged", handlerService.HandleAccount);
            Hub.On<WebsocketPaymentMethod>("PaymentMethodChanged", handlerService.HandlePaymentMethod);
            Hub.On<WebsocketTransactionCategory>("TransactionCategoryChanged", handlerService.HandleTransactionCategory);
            Hub.On<WebsocketTransactionCategoryItem>("TransactionCategoryItemChanged", handlerService.HandleTransactionCategoryItem);
            Hub.On<WsCancelReason>("CancelReasonChanged", handlerService.HandleCancelReason);
            Hub.On<WebsocketFavouriteProduct>("FavouriteProductChanged", handlerService.HandleFavouriteProduct);
            // The plural name carries a whole list in one message, unlike the single-item
            // FavouriteProductChanged above it.
            Hub.On<List<WebsocketFavouriteProduct>>("FavouriteProductsChanged", handlerService.HandleFavouriteProducts);

            // Warehouse document events. Each create, cancel or edit maps to one handler that
            // applies the change and then reports the result back for the same entity id.
            Hub.On<SynchronizationTransaction>("TransactionCreated", HanleTransactionCreation);
            Hub.On<SynchronizationCancel>("TransactionCanceled", HanleTransactionCanceling);
            Hub.On<SynchronizationShiftTransaction>("TransactionShiftUpdated", HanleShiftTransactionUpdating);
            // The lambda wrapper turns the method into a Task-returning callback. The connection
            // can then await it, instead of getting back a void that returns before the work is
            // done.
            Hub.On<WebMovementDto>("AcceptMovement", async m => await HandleAcceptMovement(m));
            Hub.On<SynchronizationCancel>("CancelMovement", async m => await HandleCancelMovement(m));
            Hub.On<SynchronizationIngredientWriteoff>("IngredientWriteoffCreated", HandleWriteOffCreated);
            // Cancel messages for different document kinds share the SynchronizationCancel
            // payload. Only the method name tells them apart, so the name decides which handler
            // runs.
            Hub.On<SynchronizationCancel>("IngredientWriteoffCanceled", HandleWriteOffCanceled);
            Hub.On<SynchronizationIngredientWriteoffEditDto>("IngredientWriteoffEdit", HandleWriteOffEditing);
            Hub.On<SynchronizationInventory>("InventoryCreated", HandleInventoryCreated);
            Hub.On<SynchronizationInventoryUpdate>("InventoryUpdated", HandleInventoryUpdated);
            Hub.On<SynchronizationCancel>("InventoryCanceled", HandleInventoryCanceled);
            Hub.On<SynchronizationIncome>("IncomeCreated", HandleIncomeCreated);
            Hub.On<SynchronizationCancel>("IncomeCanceled", HandleIncomeCanceled);
            Hub.On<SynchronizationSemiProductContainer>("SemiProductAccepted", HandleSemiProductAccepting);
            Hub.On<SynchronizationCancel>("SemiProductCanceled", HandleSemiProductCanceling);
            
            // Food-point connectivity and acceptance events. Both end in a CompanyHandledOrder or
            // CompanyStateChanged broadcast to local CommonHub clients.
            Hub.On<CompanyConnection>("CompanyStateChanged", HandleConnectionState);
            Hub.On<OrderHandledByCompany>("CompanyHandledOrder", HandleOrderAcceptedByFoodPoint);
            
            //Заказы от колл-центра
            Hub.On<OrderFromCallCenter>("HandleOrder", HandleOrder);
            // Create and update for call-center orders both take an OrderFromCallCenter. They
            // differ only in the method name, which picks CreateOrder or UpdateOrder on the same
            // handler.
            Hub.On<OrderFromCallCenter>("CallCenterOrderUpdated", UpdateCallCenterorder);
            Hub.On<YandexOrder>("CreateYandexOrder", async m => await CreateYandexOrder(m));
            Hub.On<YandexCancelRequest>("CancelYandexOrder", async m => await CancelYandexOrder(m));
            Hub.On<CallCenterOrderCanceledResponse>("OrderCanceled", HandleOrderCanceled);
            // The wire name "CourierCompleOrder" must match exactly what the server sends.
            // Renaming it here would silently stop completions from arriving.
            Hub.On<CourierCompletedOrder>("CourierCompleOrder", HandleOrderCompleted);

            //Заказы от модели
            Hub.On<QuavonoOrderFromCallCenter>("QuavonoOrderPayed", async r => await QuavonoOrderPayed(r));
            
            //External order
            Hub.On<SynchronizationOrderDto>("NewExternalOrder", async m => await CreateNewExternalOrder(m));
            // Update reuses the creation DTO, so the external handler receives the full order each
            // time rather than a partial change.
            Hub.On<SynchronizationOrderDto>("ExternalOrderUpdated", async m => await UpdateExternalOrder(m));
            Hub.On<ExternalCanceledRequest>("ExternalOrderCanceled", async m => await CancelExternalOrder(m));
            
            //Aggretator
            Hub.On<AggregatorDeliveryStatusChangedDto>("DeliveryAggregatorStatusChanged", async m => await NoorStatusChangedHandler(m));
            
            //Асреиск
            Hub.On<SipuniCallDto>("SipuniCall", async m => await SipuniCallHanlder(m));

            // Registered without a type argument because this message has no payload.
            Hub.On("ResetCategoriesAndProducts", async () => await ResetCategoriesAndProductsHandler());
            
            // The payload carries the date range that ResetOrders passes into its SQL as @p0 and
            // @p1.
            Hub.On<ResetOrderJobDto>("ResetOrders", async m => await ResetOrders(m));
            
            // Also takes no payload. It only triggers a fresh activation check.
            Hub.On("SubscriptionChanged", SubscriptionChanged);
            
            // Subscribed last, after all message handlers are in place. HubClosed then runs each
            // time this connection closes.
            Hub.Closed += HubClosed;
        }
        /// <summary>
        /// Resolves the manager from a new scope and awaits Cancel. There is no try/catch, so any
        /// exception from the manager surfaces to the connection's invocation of this handler.
        /// </summary>
        private async Task CancelYandexOrder(YandexCancelRequest cancelRequest)
        {
            using var scope = _serviceScopeFactory.CreateScope();
            var yandexManager = scope.ServiceProvider.GetRequiredService<IYandexManager>();
            var yandexResponse= await yandexManager.Cancel(cancelRequest);
        }

        /// <summary>
        /// Same shape as the cancel path. The manager's HandleOrder does the work, and the scope is
        /// disposed once it completes.
        /// </summary>
        private async Task CreateYandexOrder(YandexOrder yandexOrder)
        {
            using var scope = _serviceScopeFactory.CreateScope();
            var yandexManager = scope.ServiceProvider.GetRequiredService<IYandexManager>();
            var yandexResponse= await yandexManager.HandleOrder(yandexOrder);
        }

        /// <summary>
        /// Returns to the connection at once and does the work on the thread pool. The scope is
        /// created inside the task, so it stays alive until CompleteOrder finishes. Created
        /// outside, it would be disposed as soon as this method returned.
        /// </summary>
        private void HandleOrderCompleted(CourierCompletedOrder courierCompletedOrder)
        {
            Task.Run(async () =>
            {
                using var scope = _serviceScopeFactory.CreateScope();
                // Logs the ToString() of the payload, so what appears in the log depends on how
                // CourierCompletedOrder formats itself.
                _logger.LogInformation("Order completed {Data}", courierCompletedOrder.ToString());
                var orderHandler = scope.ServiceProvider.GetRequiredService<ICallCenterOrderHandler>();
                await orderHandler.CompleteOrder(courierCompletedOrder);
            });
        }

        /// <summary>
        /// Fire-and-forget like the completion handler. The cancel response is passed unchanged to
        /// CancelOrder.
        /// </summary>
        private void HandleOrderCanceled(CallCenterOrderCanceledResponse callCenterOrderCanceledResponse)
        {
            Task.Run(async () =>
            {
                using var scope = _serviceScopeFactory.CreateScope();
                var orderHandler = scope.ServiceProvider.GetRequiredService<ICallCenterOrderHandler>();
                await orderHandler.CancelOrder(callCenterOrderCanceledResponse);
            });
        }

        /// <summary>
        /// Fire-and-forget creation of a call-center order. Exceptions, including one thrown while
        /// resolving the handler, are caught inside the task and only logged.
        /// </summary>
        private void HandleOrder(OrderFromCallCenter orderFromCallCenter)
        {
            Task.Run(async () =>
            {
                try
                {
                    using var scope = _serviceScopeFactory.CreateScope();
                    var orderHandler = scope.ServiceProvider.GetRequiredService<ICallCenterOrderHandler>();
                    // The returned value is not read. Success or failure of CreateOrder is left to
                    // the handler itself.
                    var resposne = await orderHandler.CreateOrder(orderFromCallCenter);
                }
                catch (Exception e)
                {
                    _logger.LogError(e.ToString());
                }
            });
        }
        /// <summary>
        /// Mirrors HandleOrder but calls UpdateOrder. It has the same catch-and-log behaviour
        /// inside the background task.
        /// </summary>
        private void UpdateCallCenterorder(OrderFromCallCenter orderFromCallCenter)
        {
            Task.Run(async () =>
            {
                try
                {
                    using var scope = _serviceScopeFactory.CreateScope();
                    var orderHandler = scope.ServiceProvider.GetRequiredService<ICallCenterOrderHandler>();
                    var resposne = await orderHandler.UpdateOrder(orderFromCallCenter);
                }
                catch (Exception e)
                {
                    _logger.LogError(e.ToString());
                }
            });
        }

        /// <summary>
        /// Marks the order accepted through the call-center handler. Only when that succeeds is the
        /// same payload rebroadcast to every CommonHub client.
        /// </summary>
        private void HandleOrderAcceptedByFoodPoint(OrderHandledByCompany orderHandledInFoodPoint)
        {
            Task.Run(async () =>
            {
                using var scope = _serviceScopeFactory.CreateScope();
                _logger.LogInformation("Order accepted {OrderId}", orderHandledInFoodPoint.OrderId);
                var orderHandler = scope.ServiceProvider.GetRequiredService<ICallCenterOrderHandler>();
                var result = await orderHandler.AcceptOrder(orderHandledInFoodPoint.OrderId);
                // On failure nothing is broadcast, so local clients keep whatever state they had
                // for this order.
                if (result.IsSuccess)
                {
                    var hubContext = scope.ServiceProvider.GetRequiredService<IHubContext<CommonHub>>();
                    // Forwards the original incoming object, not the AcceptOrder result, under the
                    // same method name it arrived with.
                    await hubContext.Clients.All.SendAsync("CompanyHandledOrder",orderHandledInFoodPoint);
                }
            });
        }

        /// <summary>
        /// Template for the warehouse handlers: log, apply the change, wrap the result, report it
        /// back keyed by the entity id, then flush stored data. A failed result is still reported,
        /// with IsSuccess false, so the remote side learns the outcome either way.
        /// </summary>
        private async Task HandleSemiProductCanceling(SynchronizationCancel synchronizationCancel)
        {
            try
            {
                using var scope = _serviceScopeFactory.CreateScope();
                _logger.LogInformation("Semi product cancel request {Json}", synchronizationCancel.EntityId);
                var service = scope.ServiceProvider.GetRequiredService<ISynchronizationSemiProductHandler>();
                var result = await service.CancelSemiProductCreation(synchronizationCancel);
                if (!result.IsSuccess) _logger.LogError("Error while Semi product cancel request {ErrorMessage}", result.Message);
                // Built from the result whether or not it succeeded. The error path above only
                // logs, it does not return.
                var mes = RealTimeRequest.Create(result);
                var api = scope.ServiceProvider.GetRequiredService<ISynchronizationWarehouseIncomeApiService>();
                var sendServer = scope.ServiceProvider.GetRequiredService<ISynchronizationSender>();
                // The acknowledgement uses the id from the incoming cancel request, so the remote
                // side can match the reply to its own request.
                await api.SemiProductCanceled(synchronizationCancel.EntityId, mes);
                // Runs after the acknowledgement, so data queued by the cancellation goes out once
                // the outcome has been reported.
                await sendServer.SendAllStoredData();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// Same template as the cancel path, keyed by the container's Id. The whole container is
        /// serialized into the log before processing.
        /// </summary>
        private async Task HandleSemiProductAccepting(SynchronizationSemiProductContainer synchronizationSemiProductContainer)
        {
            try
            {
                using var scope = _serviceScopeFactory.CreateScope();
                _logger.LogInformation("Semi product accepted request {Json}", JsonConvert.SerializeObject(synchronizationSemiProductContainer));
                var service = scope.ServiceProvider.GetRequiredService<ISynchronizationSemiProductHandler>();
                var result = await service.AcceptSemiProduct(synchronizationSemiProductContainer);
                if (!result.IsSuccess) _logger.LogError("Error while Semi product accepted request {ErrorMessage}", result.Message);
                var mes = RealTimeRequest.Create(result);
                var api = scope.ServiceProvider.GetRequiredService<ISynchronizationWarehouseIncomeApiService>();
                var sendServer = scope.ServiceProvider.GetRequiredService<ISynchronizationSender>();
                // A failed acceptance is still sent here, carrying the error message and code from
                // the result.
                await api.SemiProductAccepted(synchronizationSemiProductContainer.Id, mes);
                await sendServer.SendAllStoredData();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// Applies a shift-transaction update. Unlike the other warehouse handlers, it echoes the
        /// original payload back inside the reply.
        /// </summary>
        private async Task HanleShiftTransactionUpdating(SynchronizationShiftTransaction synchronizationShiftTransaction)
        {
            try
            {
                using var scope = _serviceScopeFactory.CreateScope();
                _logger.LogInformation("Shift transaction update request {0}", JsonConvert.SerializeObject(synchronizationShiftTransaction));
                var service = scope.ServiceProvider.GetRequiredService<ISynchronizationTransactionHandler>();
                var result = await service.HandleUpdateShiftTransaction(synchronizationShiftTransaction);
                if (!result.IsSuccess) _logger.LogError("Error while Shift transaction update request " + result.Message);
                // Uses the generic RealTimeRequest, so the remote side gets the update it sent
                // together with IsSuccess, Message and ErrorCode.
                var mes = new RealTimeRequest<SynchronizationShiftTransaction>(synchronizationShiftTransaction, result.IsSuccess, result.Message, result.ErrorCode);
                var api = scope.ServiceProvider.GetRequiredService<ISynchronizationWarehouseIncomeApiService>();
                var sendServer = scope.ServiceProvider.GetRequiredService<ISynchronizationSender>();
                await api.ShiftTransactionUpdated(synchronizationShiftTransaction.Id, mes);
                await sendServer.SendAllStoredData();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// The cancel reply carries only status fields. It is built with the non-generic
        /// constructor rather than Create(result).
        /// </summary>
        private async Task HanleTransactionCanceling(SynchronizationCancel synchronizationCancel)
        {
            try
            {
                using var scope = _serviceScopeFactory.CreateScope();
                _logger.LogInformation("Transaction cancel request {0}", synchronizationCancel.EntityId);
                var service = scope.ServiceProvider.GetRequiredService<ISynchronizationTransactionHandler>();
                var result = await service.HandleCancelTransaction(synchronizationCancel);
                if (!result.IsSuccess) _logger.LogError("Error while cancel transaction request " + result.Message);
                // Constructed directly from the three status fields, so no result value travels
                // back with a cancellation.
                var mes = new RealTimeRequest(result.IsSuccess, result.Message, result.ErrorCode);
                var api = scope.ServiceProvider.GetRequiredService<ISynchronizationWarehouseIncomeApiService>();
                var sendServer = scope.ServiceProvider.GetRequiredService<ISynchronizationSender>();
                await api.TransactionCanceled(synchronizationCancel.EntityId, mes);
                await sendServer.SendAllStoredData();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// Creates a transaction from the pushed payload and reports it under the transaction's own
        /// Id, then flushes stored data.
        /// </summary>
        private async Task HanleTransactionCreation(SynchronizationTransaction synchronizationTransaction)
        {
            try
            {
                using var scope = _serviceScopeFactory.CreateScope();
                _logger.LogInformation("Transaction creation request {0}", JsonConvert.SerializeObject(synchronizationTransaction));
                var service = scope.ServiceProvider.GetRequiredService<ISynchronizationTransactionHandler>();
                var result = await service.HandleCreateTransaction(synchronizationTransaction);
                if (!result.IsSuccess) _logger.LogError("Error while create transaction request " + result.Message);
                var mes = RealTimeRequest.Create(result);
                var api = scope.ServiceProvider.GetRequiredService<ISynchronizationWarehouseIncomeApiService>();
                var sendServer = scope.ServiceProvider.GetRequiredService<ISynchronizationSender>();
                await api.TransactionCreated(synchronizationTransaction.Id, mes);
                await sendServer.SendAllStoredData();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// Handles the payment of an order. The service marks it paid, kitchen positions are
        /// printed and the desktop kitchen notified, local clients may be told, and finally the
        /// payment is acknowledged to the remote API.
        /// </summary>
        private async Task QuavonoOrderPayed(QuavonoOrderFromCallCenter quavonoOrderFromCallCenter)
        {
            try
            {
                using var scope = _serviceScopeFactory.CreateScope();
                _logger.LogInformation("Quavono order payed {0}", JsonConvert.SerializeObject(quavonoOrderFromCallCenter));
                var service = scope.ServiceProvider.GetRequiredService<IQuavonoOrderService>();
                var kitchenItemHolder = scope.ServiceProvider.GetRequiredService<IKitchenItemHolder>();

                // The request supplies the order id, transaction and transaction time. The
                // returned Value carries OrderId, Handled, PrintOrder and the EvnovikOrderId used
                // for the acknowledgement.
                var resposneResult = await service.OrderPayed(quavonoOrderFromCallCenter.EvnovikOrderId,
                    quavonoOrderFromCallCenter.Transaction, quavonoOrderFromCallCenter.TransactionTime);
                // On failure the method stops after logging. No printing, broadcast or
                // acknowledgement happens, so QuavonoOrderPaymentAccepted is never sent for a
                // failed payment.
                if (!resposneResult.IsSuccess)
                {
                    _logger.LogError(resposneResult.Message);
                    return;
                }
                
                // Runs before the Handled check, so kitchen printing and notification happen for
                // every successful payment, handled or not.
                await kitchenItemHolder.PrintPositionsAndNotifyDesktopKitchen(resposneResult.Value.OrderId);
                
                var orderApiService = scope.ServiceProvider.GetRequiredService<ISynchronizationOrderApiService>();
                // The QuavonoOrderPayed broadcast and any print request are sent only for orders
                // not yet handled. The acceptance call below runs either way.
                if (!resposneResult.Value.Handled)
                {
                    //Очень нужно для определения статуса на модели
                    var hubContext = scope.ServiceProvider.GetRequiredService<IHubContext<CommonHub>>();
                    // Sends the whole service result, not the incoming request, to every CommonHub
                    // client.
                    await hubContext.Clients.All.SendAsync("QuavonoOrderPayed", resposneResult.Value);
                    _logger.LogInformation("Quavono order payed EvnovikOrderId:{EvnovikOrderId} successfully",quavonoOrderFromCallCenter.EvnovikOrderId );
                    // PrintOrder is checked only inside the not-yet-handled branch. An already
                    // handled order never triggers the group print request, even with the flag
                    // set.
                    if (resposneResult.Value.PrintOrder)
                    {
                        // Printing is requested only from clients in the "Quavono" group.
                        await hubContext.Clients.Group("Quavono").SendAsync("PrintOrder", new PrintOrderRequest(resposneResult.Value.OrderId));
                    }
                }
                // The payment is acknowledged to the cloud with the EvnovikOrderId from the
                // service result, not the one from the request.
                await orderApiService.QuavonoOrderPaymentAccepted(resposneResult.Value.EvnovikOrderId);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.ToString());
            }
        }
        
        /// <summary>
        /// No payload arrives. The handler only makes the activation service re-check the
        /// activation key against the remote server, in the background.
        /// </summary>
        private void SubscriptionChanged()
        {
            Task.Run(async () =>
            {
                using var scope = _serviceScopeFactory.CreateScope();
                _logger.LogInformation("Данные о подписке изменились");
                var activationService = scope.ServiceProvider.GetRequiredService<IServerActivationService>();
                await activationService.CheckActivationKeyFromRemoteServer();
            });
        }
        
        /// <summary>
        /// Passes the external order to IExternalOrderHandler.CreateOrder. Exceptions are caught
        /// and logged, so the connection sees this handler complete normally.
        /// </summary>
        private async Task CreateNewExternalOrder(SynchronizationOrderDto synchronizationOrder)
        {
            try
            {
                using var scope = _serviceScopeFactory.CreateScope();
                _logger.LogInformation("Synchronization order request {Json}", JsonConvert.SerializeObject(synchronizationOrder));
                var orderService = scope.ServiceProvider.GetRequiredService<IExternalOrderHandler>();
                await orderService.CreateOrder(synchronizationOrder);
            }
            catch (Exception e)
            {
                _logger.LogError(e.ToString());
            }
            
        }
        /// <summary>
        /// Identical to creation except for UpdateOrder. The log message text is the same for both,
        /// so only the wire method name tells them apart.
        /// </summary>
        private async Task UpdateExternalOrder(SynchronizationOrderDto synchronizationOrder)
        {
            try
            {
                using var scope = _serviceScopeFactory.CreateScope();
                _logger.LogInformation("Synchronization order request {Json}", JsonConvert.SerializeObject(synchronizationOrder));
                var orderService = scope.ServiceProvider.GetRequiredService<IExternalOrderHandler>();
                await orderService.UpdateOrder(synchronizationOrder);
            }
            catch (Exception e)
            {
                _logger.LogError(e.ToString());
            }
        }
        /// <summary>
        /// Only OnlineOrderId and CancelComment are taken from the request. Any other fields on it
        /// are ignored here.
        /// </summary>
        private async Task CancelExternalOrder(ExternalCanceledRequest cancelRequest)
        {
            try
            {
                using var scope = _serviceScopeFactory.CreateScope();
                var orderService = scope.ServiceProvider.GetRequiredService<IExternalOrderHandler>();
                await orderService.CancelOrder(cancelRequest.OnlineOrderId,cancelRequest.CancelComment);
            }
            catch (Exception e)
            {
                _logger.LogError(e.ToString());
            }
        }

        /// <summary>
        /// The scope is created before the try block, so a failure in CreateScope itself is not
        /// caught by the catch below.
        /// </summary>
        private async Task HandleCancelMovement(SynchronizationCancel synchronizationCancel)
        {
            using var scope = _serviceScopeFactory.CreateScope();
            try
            {
                _logger.LogInformation("Movement cancel request {Json}", synchronizationCancel.EntityId);
                var service = scope.ServiceProvider.GetRequiredService<ISynchronizationMovementService>();
                var result = await service.CancelMovement(synchronizationCancel);
                if (!result.IsSuccess) _logger.LogError("Error while cancel movement request {ErrorMessage}", result.Message);
                // The reply payload is the WorkerId from the cancel request. This tells the remote
                // side which worker's action the outcome belongs to.
                var mes = new RealTimeRequest<WorkerIdDto>(new WorkerIdDto(synchronizationCancel.WorkerId), result.IsSuccess, result.Message, result.ErrorCode);
                var api = scope.ServiceProvider.GetRequiredService<ISynchronizationWarehouseIncomeApiService>();
                var sendServer = scope.ServiceProvider.GetRequiredService<ISynchronizationSender>();
                // Reported under the movement's EntityId, followed by a flush of stored data, as
                // in the other warehouse handlers.
                await api.MovementCanceled(synchronizationCancel.EntityId, mes);
                await sendServer.SendAllStoredData();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.ToString());
            }
        }
        
        /// <summary>
        /// Accepts a movement. The scope spans the whole method, and the reply again carries the
        /// requesting worker's id.
        /// </summary>
        private async Task HandleAcceptMovement(WebMovementDto movementDto)
        {
            using var scope = _serviceScopeFactory.CreateScope();
            try
            {
                _logger.LogInformation("Movement accept request {Json}", JsonConvert.SerializeObject(movementDto));
                var service = scope.ServiceProvider.GetRequiredService<ISynchronizationMovementService>();
                var result = await service.AcceptMovement(movementDto);
                if (!result.IsSuccess) _logger.LogError("Error while accept movement request {ErroMessage}", result.Message); 
                var mes = new RealTimeRequest<WorkerIdDto>(new WorkerIdDto(movementDto.WorkerId), result.IsSuccess, result.Message, result.ErrorCode);
                var api = scope.ServiceProvider.GetRequiredService<ISynchronizationWarehouseIncomeApiService>();
                var sendServer = scope.ServiceProvider.GetRequiredService<ISynchronizationSender>();
                // The acknowledgement is keyed by movementDto.Id, the same id the remote side sent
                // in the DTO.
                await api.MovementAccepted(movementDto.Id, mes);
                await sendServer.SendAllStoredData();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.ToString());
            }
        }
        
        /// <summary>
        /// Fire-and-forget cancellation of a write-off. The body has no try/catch, unlike
        /// HandleIncomeCreated or HandleInventoryUpdated.
        /// </summary>
        private void HandleWriteOffCanceled(SynchronizationCancel synchronizationCancel)
        {
            Task.Run(async () =>
            {
                using var scope = _serviceScopeFactory.CreateScope();
                _logger.LogInformation("Ingredient writeoff cancel request {Json}", JsonConvert.SerializeObject(synchronizationCancel));
                var service = scope.ServiceProvider.GetRequiredService<ISynchronizationIngredientWriteoffHandler>();
                var result = await service.CancelWriteoff(synchronizationCancel);
                if (!result.IsSuccess) _logger.LogError("Error while writeoff request " + result.Message);
                var mes = RealTimeRequest.Create(result);
                var api = scope.ServiceProvider.GetRequiredService<ISynchronizationWarehouseIncomeApiService>();
                var sendServer = scope.ServiceProvider.GetRequiredService<ISynchronizationSender>();
                // Keyed by the cancel request's EntityId, which matches the id the remote side
                // used for the write-off.
                await api.IngredientWriteoffCanceled(synchronizationCancel.EntityId, mes);
                await sendServer.SendAllStoredData();
            });
        }
        
        /// <summary>
        /// Applies an edit to an existing write-off, then echoes the edited comment and count back
        /// with the result status.
        /// </summary>
        private void HandleWriteOffEditing(SynchronizationIngredientWriteoffEditDto dto)
        {
            Task.Run(async () =>
            {
                using var scope = _serviceScopeFactory.CreateScope();
                _logger.LogInformation("Ingredient writeoff edit request {0}", JsonConvert.SerializeObject(dto));
                var service = scope.ServiceProvider.GetRequiredService<ISynchronizationIngredientWriteoffHandler>();
                var result = await service.EditWriteoff(dto);
                if (!result.IsSuccess) _logger.LogError("Error while writeoff request " + result.Message);
                // The type is fully qualified to pick the contracts model. The trailing dto.Id
                // goes to the constructor as an extra argument alongside the status fields.
                var mes = new RealTimeRequest<TelviDor.Synchronization.Api.Contracts.Models.IngredientWriteoffEditedDto>(
                    new TelviDor.Synchronization.Api.Contracts.Models.IngredientWriteoffEditedDto(dto.Comment,dto.Count),
                    result.IsSuccess, result.Message, result.ErrorCode, dto.Id);
                var api = scope.ServiceProvider.GetRequiredService<ISynchronizationWarehouseIncomeApiService>();
                var sendServer = scope.ServiceProvider.GetRequiredService<ISynchronizationSender>();
                // The same dto.Id is also the routing key, so the remote side receives the id both
                // in the path and inside the message.
                await api.IngredientWriteoffEdited(dto.Id, mes);
                await sendServer.SendAllStoredData();
            });
        }
        
        /// <summary>
        /// Fire-and-forget creation of a write-off, keyed by the synchronization payload's Id.
        /// </summary>
        private void HandleWriteOffCreated(SynchronizationIngredientWriteoff synchronization)
        {
            Task.Run(async () =>
            {
                using var scope = _serviceScopeFactory.CreateScope();
                _logger.LogInformation("Ingredient writeoff request {0}", JsonConvert.SerializeObject(synchronization));
                var service = scope.ServiceProvider.GetRequiredService<ISynchronizationIngredientWriteoffHandler>();
                var result = await service.CreateWriteoff(synchronization);
                if (!result.IsSuccess) _logger.LogError("Error while writeoff request " + result.Message);
                var mes = RealTimeRequest.Create(result);
                var api = scope.ServiceProvider.GetRequiredService<ISynchronizationWarehouseIncomeApiService>();
                var sendServer = scope.ServiceProvider.GetRequiredService<ISynchronizationSender>();
                await api.IngredientWriteoffCreated(synchronization.Id, mes);
                await sendServer.SendAllStoredData();
            });
        }
        
        /// <summary>
        /// Applies an inventory update. The update carries a Current snapshot, whose Id keys the
        /// reply and whose CreatedAt is the only value logged.
        /// </summary>
        private void HandleInventoryUpdated(SynchronizationInventoryUpdate synchronizationInventoryUpdate)
        {
            Task.Run(async () =>
            {
                try
                {
                    using var scope = _serviceScopeFactory.CreateScope();
                    _logger.LogInformation("Inventory updating request {0}",  synchronizationInventoryUpdate.Current.CreatedAt);
                    var service = scope.ServiceProvider.GetRequiredService<ISynchronizationInventoryHandler>();
                    var result = await service.UpdateInventory(synchronizationInventoryUpdate);
                    if (!result.IsSuccess) _logger.LogError("Error while update sync inventory " + result.Message);
                    var mes = RealTimeRequest.Create(result);
                    var api = scope.ServiceProvider.GetRequiredService<ISynchronizationWarehouseIncomeApiService>();
                    var sendServer = scope.ServiceProvider.GetRequiredService<ISynchronizationSender>();
                    // Updates are reported through InventoryAccepted, the same call creation uses,
                    // so the remote side gets one kind of reply for both.
                    await api.InventoryAccepted(synchronizationInventoryUpdate.Current.Id, mes);
                    await sendServer.SendAllStoredData();
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex.ToString());
                }
            });
        }
        
        /// <summary>
        /// Fire-and-forget inventory cancellation, keyed by EntityId, with no try/catch around the
        /// body.
        /// </summary>
        private void HandleInventoryCanceled(SynchronizationCancel synchronizationCancel)
        {
            Task.Run(async () =>
            {
                using var scope = _serviceScopeFactory.CreateScope();
                _logger.LogInformation("Inventory cancel request {0}", synchronizationCancel.EntityId);
                var service = scope.ServiceProvider.GetRequiredService<ISynchronizationInventoryHandler>();
                var result = await service.CancelInventory(synchronizationCancel);
                if (!result.IsSuccess) _logger.LogError("Error while cancel sync inventory " + result.Message);
                var mes = RealTimeRequest.Create(result);
                var api = scope.ServiceProvider.GetRequiredService<ISynchronizationWarehouseIncomeApiService>();
                var sendServer = scope.ServiceProvider.GetRequiredService<ISynchronizationSender>();
                await api.InventoryCanceled(synchronizationCancel.EntityId, mes);
                await sendServer.SendAllStoredData();
            });
        }

        /// <summary>
        /// Creates an inventory and reports it through InventoryAccepted under the inventory's own
        /// Id.
        /// </summary>
        private void HandleInventoryCreated(SynchronizationInventory synchronizationInventory)
        {
            Task.Run(async () =>
            {
                using var scope = _serviceScopeFactory.CreateScope();
                _logger.LogInformation("Inventory creating request {0}", JsonConvert.SerializeObject(synchronizationInventory));
                var service = scope.ServiceProvider.GetRequiredService<ISynchronizationInventoryHandler>();
                var result = await service.CreateInventory(synchronizationInventory);
                if (!result.IsSuccess) _logger.LogError("Error while create sync inventory " + result.Message);
                var mes = RealTimeRequest.Create(result);
                var api = scope.ServiceProvider.GetRequiredService<ISynchronizationWarehouseIncomeApiService>();
                var sendServer = scope.ServiceProvider.GetRequiredService<ISynchronizationSender>();
                await api.InventoryAccepted(synchronizationInventory.Id, mes);
                await sendServer.SendAllStoredData();
            });
        }
        
        /// <summary>
        /// Cancels an income. The whole request is serialized into the log, and the reply is sent
        /// through IncomeCanceled.
        /// </summary>
        private void HandleIncomeCanceled(SynchronizationCancel synchronizationCancel)
        {
            Task.Run(async () =>
            {
                using var scope = _serviceScopeFactory.CreateScope();
                _logger.LogInformation("Income canceling request {0}", JsonConvert.SerializeObject(synchronizationCancel));
                var service = scope.ServiceProvider.GetRequiredService<ISynchronizationIncomeHandler>();
                var result = await service.CancelIncome(synchronizationCancel);
                if (!result.IsSuccess) _logger.LogError("Error while cancel sync income " + result.Message);
                var mes = RealTimeRequest.Create(result);
                var api = scope.ServiceProvider.GetRequiredService<ISynchronizationWarehouseIncomeApiService>();
                var sendServer = scope.ServiceProvider.GetRequiredService<ISynchronizationSender>();
                await api.IncomeCanceled(synchronizationCancel.EntityId, mes);
                await sendServer.SendAllStoredData();
            });
        }
        
        /// <summary>
        /// Creates an income inside a try/catch that is itself inside Task.Run, so exceptions are
        /// logged rather than left on the background task.
        /// </summary>
        private void HandleIncomeCreated(SynchronizationIncome synchronizationIncome)
        {
            Task.Run(async () =>
            {
                try
                {
                    using var scope = _serviceScopeFactory.CreateScope();
                    _logger.LogInformation("Income creating request {0}", JsonConvert.SerializeObject(synchronizationIncome));
                    var service = scope.ServiceProvider.GetRequiredService<ISynchronizationIncomeHandler>();
                    var result = await service.CreateNewIncome(synchronizationIncome);
                    if (!result.IsSuccess) _logger.LogError("Error while create sync income " + result.Message);
                    var mes = RealTimeRequest.Create(result);
                    var api = scope.ServiceProvider.GetRequiredService<ISynchronizationWarehouseIncomeApiService>();
                    var sendServer = scope.ServiceProvider.GetRequiredService<ISynchronizationSender>();
                    // Creation is reported as IncomeAccepted, under the income's Id.
                    await api.IncomeAccepted(synchronizationIncome.Id, mes);
                    await sendServer.SendAllStoredData();
                }
                catch (Exception e)
                {
                    _logger.LogError(e.ToString());
                }
            });
        }
        
        /// <summary>
        /// Routes a delivery status change to the provider that IDeliveryAggregatorFactory returns
        /// for AggregatorType. The separate Aggregator field is used only in the log message.
        /// </summary>
        private async Task NoorStatusChangedHandler(AggregatorDeliveryStatusChangedDto aggregatorDeliveryStatusChangedDto)
        {
            using var scope = _serviceScopeFactory.CreateScope();
            _logger.LogInformation("Aggregator {Aggregator} status updated {Json}",aggregatorDeliveryStatusChangedDto.Aggregator,JsonConvert.SerializeObject(aggregatorDeliveryStatusChangedDto));
            var deliveryFactory = scope.ServiceProvider.GetRequiredService<IDeliveryAggregatorFactory>();
            var deliveryAggregatorProvider = deliveryFactory.GetProvider(aggregatorDeliveryStatusChangedDto.AggregatorType);
            // The whole DTO goes to the selected provider, which decides what the stage change
            // means.
            await deliveryAggregatorProvider.HandleStageChangedAsync(aggregatorDeliveryStatusChangedDto);
        }

        /// <summary>
        /// Runs when the connection closes. It records the time, marks every food point
        /// disconnected in the store, and pushes each point's new state to local clients.
        /// </summary>
        private async Task HubClosed(Exception arg)
        {
            // Set before anything else, so the timestamp is recorded even if resolving services or
            // broadcasting fails afterwards.
            LastConnectedAt = DateTime.Now;
            
            using var scope = _serviceScopeFactory.CreateScope();
            _logger.LogInformation("connection closed");
            var hubContext = scope.ServiceProvider.GetRequiredService<IHubContext<CommonHub>>();
            var foodPointsStore = scope.ServiceProvider.GetRequiredService<FoodPointsStore>();

            // Disconnects all points first, so the loop below broadcasts the disconnected state
            // rather than the state held before the close.
            foodPointsStore.DisconnectAll();

            // Sends one CompanyStateChanged message per point, reusing the method name that
            // HandleConnectionState uses for single-point updates.
            foreach (var point in foodPointsStore.FoodPoints)
            {
                await hubContext.Clients.All.SendAsync("CompanyStateChanged",point);
            }
        }
        
        /// <summary>
        /// Applies one food point's connection change to the store, then relays the same object to
        /// all CommonHub clients. This runs on the thread pool.
        /// </summary>
        private void HandleConnectionState(CompanyConnection companyConnection)
        {
            Task.Run(async () =>
            {
                using var scope = _serviceScopeFactory.CreateScope();
                _logger.LogInformation("Company connectionstate {0}",companyConnection.ToString());
                var hubContext = scope.ServiceProvider.GetRequiredService<IHubContext<CommonHub>>();
                var foodPointsStore = scope.ServiceProvider.GetRequiredService<FoodPointsStore>();
                // The store is updated before the broadcast, so a client that reacts by reading
                // the store sees the new state.
                foodPointsStore.ConnectionChanged(companyConnection);
                await hubContext.Clients.All.SendAsync("CompanyStateChanged",companyConnection);
            });
        }
        
        /// <summary>
        /// Turns an incoming call event into an AsteriskCallUp broadcast and then acknowledges it.
        /// Repeated deliveries with the same IdempotencyId are dropped through the memory cache.
        /// </summary>
        private async Task SipuniCallHanlder(SipuniCallDto sipuniCallDto)
        {
            _logger.LogInformation("Sipuni Call {Json}", JsonConvert.SerializeObject(sipuniCallDto));
            using var scope = _serviceScopeFactory.CreateScope();
            var memoryCache = scope.ServiceProvider.GetRequiredService<IMemoryCache>();
            var synchronizationApiClient = scope.ServiceProvider.GetRequiredService<TelviDor.Synchronization.Api.Contracts.ISynchronizationApiClient>();
            var hubContext = scope.ServiceProvider.GetRequiredService<IHubContext<CommonHub>>();

            // Acquired before the try block, so the finally never releases a slot this call did
            // not take.
            await _sipuniSlim.WaitAsync();
            // The cache key is namespaced by prefix. An IdempotencyId of 42 becomes "sipuni:42".
            var pair = $"sipuni:{sipuniCallDto.IdempotencyId}";
            try
            {
                // Returning here still runs the finally, so the semaphore is released even when a
                // duplicate is skipped.
                if(memoryCache.TryGetValue(pair, out _))
                    return;
            
                // The key is stored with no expiration options, so it stays until the cache evicts
                // it. Until then, later messages with the same id are ignored.
                memoryCache.Set(pair,sipuniCallDto.IdempotencyId);
                // The operator id is used as the device id, and the caller's number is forwarded,
                // to every CommonHub client.
                await hubContext.Clients.All.SendAsync("AsteriskCallUp", new AsteriskCallUp
                {
                    AsteriskDeviceId = sipuniCallDto.OperatorId,
                    CallerPhoneNumber = sipuniCallDto.PhoneNumber
                });
                
                // The acknowledgement is sent only after the broadcast completes. If the broadcast
                // throws, control goes to the catch and no acknowledgement is sent.
                await synchronizationApiClient.SipuniEventAck(sipuniCallDto.IdempotencyId);
            }
            catch (Exception e)
            {
                _logger.LogError(e,"Error while  handle sipuni call");
            }
            finally
            {
                _sipuniSlim.Release();
            }
        }

        /// <summary>
        /// In Sync mode only, flags every product and product category for resending, then starts a
        /// synchronization run. In any other mode it returns without touching the database.
        /// </summary>
        private async Task ResetCategoriesAndProductsHandler()
        {
            using var scope = _serviceScopeFactory.CreateScope();
            var state = scope.ServiceProvider.GetRequiredService<IApplicationStateProvider>();
            var fireAndForgetSynchronization = scope.ServiceProvider.GetRequiredService<IFireAndForgetSynchronizationSender>();
            // The check comes after the services are resolved, so they are created even when the
            // method exits here.
            if (state.SynchronizationType != SynchronizationType.Sync) return;
            _logger.LogInformation("Reset categories");
            using (var dbContext = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>())
            {
                // Neither statement has a WHERE clause, so every row in the table gets ArticulId 0
                // and NeedSync true.
                var productSql = " Update \"Products\" set \"ArticulId\" = 0 , \"NeedSync\" = true ";
                var productCategoriesSql =  " Update \"ProductCategories\" set \"ArticulId\" = 0 , \"NeedSync\" = true ";
                // The two updates are awaited one after the other, with no transaction around
                // them, on the context resolved from this scope.
                await dbContext.Database.ExecuteSqlRawAsync(productSql);
                await dbContext.Database.ExecuteSqlRawAsync(productCategoriesSql);
            }
            _logger.LogInformation("Reset done");

            // Called only after both updates finish, so the sender finds all rows already flagged.
            fireAndForgetSynchronization.Execute();
        }
        
        /// <summary>
        /// Re-flags orders and account transactions in a date range for resending, again only in
        /// Sync mode. Here the check runs before the sender is resolved.
        /// </summary>
        private async Task ResetOrders(ResetOrderJobDto resetOrderJobDto)
        {
            using var scope = _serviceScopeFactory.CreateScope();
            var state = scope.ServiceProvider.GetRequiredService<IApplicationStateProvider>();
            if (state.SynchronizationType != SynchronizationType.Sync) return;
            var fireAndForgetSynchronization = scope.ServiceProvider.GetRequiredService<IFireAndForgetSynchronizationSender>();
            _logger.LogInformation("Reset orders");
            using (var dbContext = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>())
            {
                // Compares only the date parts and includes both ends. A ResetTo at any time of
                // day includes every order created on that day. @p0 and @p1 are bound positionally
                // to ResetFrom and ResetTo.
                var sql =  " Update \"Orders\" set \"ArticulId\" = 0 , \"NeedSync\" = true where Date(\"Created\") >= Date(@p0) and Date(\"Created\") <=Date(@p1) ";
                // Only rows with TransactionModelType at least 5 are flagged. Their ArticulId is
                // left unchanged, unlike the orders above.
                var accountTransactions = " Update \"AccountTransactions\" set \"NeedSync\" = true where Date(\"TransactionDate\") >= Date(@p0) and Date(\"TransactionDate\") <= Date(@p1) and \"TransactionModelType\" >= 5 ";
                // The range values go in as parameters, not string concatenation, and the same
                // pair is reused for both statements.
                await dbContext.Database.ExecuteSqlRawAsync(sql, resetOrderJobDto.ResetFrom, resetOrderJobDto.ResetTo);
                await dbContext.Database.ExecuteSqlRawAsync(accountTransactions, resetOrderJobDto.ResetFrom, resetOrderJobDto.ResetTo);
            }
            _logger.LogInformation("Reset ordersa done");

            // Triggers synchronization after both range updates have completed, so orders and
            // transactions are picked up in the same run.
            fireAndForgetSynchronization.Execute();
        }
        
    }
}
