/*
 * Takes in delivery orders from Yandex and Yandex cancellations and turns them into local orders.
 * Creating an order goes through a process-wide semaphore, then stock write-off, registration in
 * the external waiting-order store, and a fan-out of notifications. These notifications are a
 * kitchen ticket print, kitchen desktop and TV updates, a SignalR PrintOrder message and a
 * new-external-order notice. Cancelling finds the order's Yandex detail by its online id, records
 * the cancel comment, and cancels the order through the order-complete manager. It then saves and
 * adds an ExternalCanceled entry to the waiting-order store.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelviDor.Infrastructure.Context;
using Telvidor.Printing.Models;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using TelviDor.WebApi.Extenstions;
using TelviDor.WebApi.Hubs;
using TelviDor.WebApi.Models.Request;
using TelviDor.WebApi.Stores;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using Telvidor.Printing.Services;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace TelviDor.WebApi.Services
{
    public class YandexManager : IYandexManager
    {
        private readonly TelviDorDbContext            _dbContext;
        private readonly ExternalWaitingOrderStore     _externalWaitingOrderStore;
        private readonly ILogger<YandexManager>        _logger;
        private readonly IOrderCompleteManager         _orderCompleteManager;
        private readonly IYandexOrderService           _yandexOrderService;
        private readonly IKitchenPrintService          _kitchenPrintService;
        private readonly INotificationManager          _notificationManager;
        private readonly IStockService                 _stockService;
        private readonly IHubContext<CommonHub>        _hubContext;
        /// <summary>
        /// Static, so it is shared by every instance and request; with a count of one, it lets only
        /// one Yandex order be created at a time.
        /// </summary>
        private static  SemaphoreSlim _slim = new(1);
        public YandexManager(TelviDorDbContext     dbContext,
                             ExternalWaitingOrderStore     externalWaitingOrderStore,
                             ILogger<YandexManager>        logger,
                             IOrderCompleteManager         orderCompleteManager,
                             IYandexOrderService           yandexOrderService,
                             IKitchenPrintService          kitchenPrintService,
                             INotificationManager          notificationManager,
                             IStockService                 stockService,
                             IHubContext<CommonHub>        hubContext)
        {
            _dbContext = dbContext;
            _externalWaitingOrderStore = externalWaitingOrderStore;
            _logger                    = logger;
            _orderCompleteManager      = orderCompleteManager;
            _yandexOrderService        = yandexOrderService;
            _kitchenPrintService       = kitchenPrintService;
            _notificationManager       = notificationManager;
            _stockService              = stockService;
            _hubContext                = hubContext;
        }


        public async Task<Result> HandleOrder(YandexOrder yandexOrder)
        {
            // Waits at most 20 seconds. If the wait times out, entered is false and the order is
            // still processed without holding the semaphore.
            var entered = await _slim.WaitAsync(TimeSpan.FromSeconds(20));
            // Set once the order exists, so that later failures do not report the order as not
            // created.
            var created = false;
            try
            {
                _logger.LogInformation("New Yandex order {YandexBody}", JsonConvert.SerializeObject(yandexOrder));
                var createdOrderResult = await _yandexOrderService.CreateYandexOrder(yandexOrder);
                if (createdOrderResult.IsSuccess == false)
                {
                    _logger.LogInformation("Error while create new yandex order {ErrorMessage}", createdOrderResult.Message);
                    // Returns the creation failure as-is; the finally block still releases the
                    // semaphore.
                    return createdOrderResult;
                }

                created = true;
                // Stock is written off using the new local OrderId, after the order has been
                // created.
                await _stockService.MakeOutcomeByOrderId(createdOrderResult.Value.OrderId);

                // Registers the order under both its local OrderId and Yandex's OnlineOrderId with
                // the ExternalCreated state.
                _externalWaitingOrderStore.AddOrder(createdOrderResult.Value.OrderId, yandexOrder.OnlineOrderId, createdOrderResult.Value.OrderNumber,
                                                    EOrderType.ExternalCreated, true, 0, "", 0);
                await HandleNotification(createdOrderResult.Value);
            }
            catch (Exception e)
            {
                // Once the order is created, an exception from stock, the store or notifications
                // is only logged, and the method still returns Success.
                _logger.LogError(e.ToString());
                if (!created)
                    return Result.CreateFail("Unable create order");
            }
            finally
            {
                // Release happens only when WaitAsync succeeded; a timed-out caller never took a
                // slot and must not give one back.
                if (entered)
                    _slim.Release();
            }

            return Result.Success;
        }

        private async Task HandleNotification(YandexHandledOrder yandexOrderResponse)
        {
            // One model built from the handled order feeds the kitchen desktop, TV and
            // external-order notifications below, so they all show the same id, number, date and
            // type.
            var orderItemChangingEntityModel = new OrderItemChangingEntityModel(yandexOrderResponse.OrderId,
                                                                                null,
                                                                                yandexOrderResponse.KitchenData.OrderNumber,
                                                                                yandexOrderResponse.Total,
                                                                                yandexOrderResponse.KitchenData.CreatedAt,
                                                                                yandexOrderResponse.KitchenData.OrderType,
                                                                                yandexOrderResponse.WorkerId, true, yandexOrderResponse.KitchenData.Comment, true);

            // Builds the ticket from the kitchen data in the database context before it is passed
            // to the print service.
            KitchenPrintModel kitchenPrintModel = await _dbContext.GenerateKitchenModel(yandexOrderResponse.KitchenData);

            // Not awaited; the print service call is synchronous from this method's point of view.
            _kitchenPrintService.Print(kitchenPrintModel);

            var orderItemContainer = OrderItemContainer.Create(yandexOrderResponse.OrderItems, null);

            await _notificationManager.NotifyKitchenDesktopOrderCreatedOrUpdated(new OrderItemChangingEntity(orderItemChangingEntityModel), orderItemContainer, null);

            await _notificationManager.NotifyTvNewOrder(new OrderForTvRequest(orderItemChangingEntityModel.Date,
                                                                              orderItemChangingEntityModel.OrderNumber,
                                                                              orderItemChangingEntityModel.Id,
                                                                              false,
                                                                              orderItemChangingEntityModel.OrderType));
            // Asks the clients in ExternalOrderGroup to print the order, identified only by its
            // local id.
            await _hubContext.Clients.Group("ExternalOrderGroup").SendAsync("PrintOrder", new PrintOrderRequest(orderItemChangingEntityModel.Id));
            // Combines call-center fields such as customer address, phone, total, status and
            // delivery price with the shared model's id, number, date and type, and tags the order
            // as Yandex.
            var dto = new ExternalOrderDto
            {
                CustomerAddress        = yandexOrderResponse.CallCenterOrder.CustomerAddress,
                Id                     = orderItemChangingEntityModel.Id,
                CustomerPhoneNumber    = yandexOrderResponse.CallCenterOrder.CustomerPhoneNumber,
                Total                  = yandexOrderResponse.CallCenterOrder.Total,
                OrderType              = orderItemChangingEntityModel.OrderType,
                Status                 = yandexOrderResponse.CallCenterOrder.OrderStatus,
                CreatedAt              = orderItemChangingEntityModel.Date,
                OrderNumber            = orderItemChangingEntityModel.OrderNumber,
                DeliveryPrice          = yandexOrderResponse.CallCenterOrder.DeliveryPrice,
                ExternalOrderType      = TelviDor.Domain.Enumerations.ExternalOrderType.Yandex,
                YandexDetail           = yandexOrderResponse.ExternalYandexDetail
            };
            await _notificationManager.NotifyNewExternalOrder(dto);
        }

        public async Task<Result> Cancel(YandexCancelRequest cancelRequest)
        {
            _logger.LogInformation("Try to cancel yandex order server id :{ServerId} with cancel comment : {Comment}", cancelRequest.OrderId, cancelRequest.CancelComment);
            // Looks up the order by Yandex's OnlineOrderId and takes only its YandexDetail. This
            // is null both when no order matches and when the order has no Yandex detail.
            var yandexOrder = await _dbContext.Orders.Where(t => t.OnlineOrderId == cancelRequest.OnlineOrderId).Select(t => t.YandexDetail)
                                              .FirstOrDefaultAsync();

            if (yandexOrder == null)
            {
                // Logs the request's OrderId, while the lookup above used OnlineOrderId.
                _logger.LogWarning("Yandex detail order with order server id {OrderId} not found", cancelRequest.OrderId);
                return Result.CreateFail("Unable cancel order");
            }

            // The detail entity is tracked by the context, so the comment is written by the
            // SaveChangesAsync after a successful cancel.
            yandexOrder.CancelComment = cancelRequest.CancelComment;

            // CancelingFromExternal marks the cancel as coming from Yandex rather than from staff;
            // the other constructor arguments are passed as null or false.
            var orderCanceledDto = await _orderCompleteManager.CancelOrder(new CancelOrderDto(yandexOrder.OrderId, null, false, null, cancelRequest.CancelComment)
                                                                           {
                                                                               CancelingFromExternal = true
                                                                           });

            if (orderCanceledDto.IsSuccess == false)
            {
                return Result.CreateFail("Unable cancel order");
            }

            // Persists the cancel comment set above, after the cancel has succeeded.
            await _dbContext.SaveChangesAsync();

            _logger.LogInformation("Yandex order canceled {OrderId} Коммент отмены {Comment}", cancelRequest.OnlineOrderId, cancelRequest.CancelComment);

            // Uses the OrderId and OrderNumber returned by the cancel, paired with Yandex's
            // OnlineOrderId, to add an ExternalCanceled entry.
            _externalWaitingOrderStore.AddOrder(orderCanceledDto.Value.OrderId, cancelRequest.OnlineOrderId, orderCanceledDto.Value.OrderNumber,
                                                EOrderType.ExternalCanceled, true, 0, "", 0);
            return Result.Success;
        }
    }
}
