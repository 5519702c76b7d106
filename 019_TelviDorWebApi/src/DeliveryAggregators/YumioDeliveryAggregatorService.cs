/*
 * Connects local orders to the Yumio delivery API. It builds create, update, evaluate and cancel
 * requests from order DTOs or database rows, calls the API service, and turns its results into
 * Result values. Price evaluation and incoming stage-change events each pass through their own
 * static semaphore, so all instances in the process share one evaluation slot and one event slot.
 * A stage change is found by online order id and saved with a few retries on concurrency
 * conflicts. It is then recorded in the event store and pushed through the SignalR hub to every
 * client and to opted-in terminals. Create and update first read product titles and articul ids
 * from the database, and update also needs the order's stored online order id.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Evnovik.Integration;
using Evnovik.Integration.Yumio;
using Evnovik.Integration.Yumio.Models;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Events;
using TelviDor.Shared.Responses;
using TelviDor.WebApi.Hubs;
using TelviDor.WebApi.Mapper;
using TelviDor.WebApi.Stores;
using Telvidor.Application.Contract.Models;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.DeliveryAggregators
{
    public class YumioDeliveryAggregatorService : IYumioDeliveryAggregatorService
    {
        private readonly IYumioApiService _yumioApiService;
        private readonly TelviDorDbContext _dbContext;
        private readonly DeliveryAggregatorEventStore _store;
        private readonly IHubContext<CommonHub> _hubContext;
        private readonly ILogger<YumioDeliveryAggregatorService> _logger;

        /// <summary>
        /// Static, so every instance shares this one-slot gate; Evaluate and EvaluateAsync both
        /// take it, so at most one evaluation call to the API runs at a time in the process.
        /// </summary>
        private static SemaphoreSlim _slim = new SemaphoreSlim(1);
        /// <summary>
        /// A separate static one-slot gate, used only by HandleStageChanged, so stage events are
        /// applied one after another.
        /// </summary>
        private static readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        public YumioDeliveryAggregatorService(IYumioApiService yumioApiService, 
            TelviDorDbContext dbContext, 
            DeliveryAggregatorEventStore store,
            IHubContext<CommonHub> hubContext,
            ILogger<YumioDeliveryAggregatorService> logger)
        {
            _yumioApiService = yumioApiService;
            _dbContext = dbContext;
            _store = store;
            _hubContext = hubContext;
            _logger = logger;
        }
        
        /// <summary>
        /// Builds the request from the DTO plus product data from the database, then maps the API
        /// outcome: a null result becomes the generic failure, an unsuccessful one is translated by
        /// IntegrationResultMapper, and a success wraps the created-order payload.
        /// </summary>
        public async Task<Result<YumioCreatedOrderResponse>> CreateAsync(IOrderCreateDto orderCreateDto, CancellationToken ct)
        {
            var request = await PrepareCreateModel(orderCreateDto);
            
            var result = await _yumioApiService.CreateOrder(request, ct);
            if (result == null)
                return Result<YumioCreatedOrderResponse>.CreateFail(Constants.SomethingWentWrong);

            if (!result.IsSuccess)
                return IntegrationResultMapper.FromApiResult(result);

            return Result<YumioCreatedOrderResponse>.CreateSuccess(result.Value);
        }

        public async Task<Result<YumioCreatedOrderResponse>> UpdateAsync(UpdatedOrderResponse updatedOrderResponse,
            DeliveryAggregatorDto requestNoor, CancellationToken ct)
        {
            var preparedModel = await PrepareModel(updatedOrderResponse, requestNoor);
            
            // The aggregator-side order is addressed by the online order id stored on the order,
            // not by the local order id.
            var onlineOrderId = await _dbContext.Orders
                .Where(t => t.Id == updatedOrderResponse.OrderId)
                .Select(t => t.OnlineOrderId)
                .FirstOrDefaultAsync(ct);
            
            var result = await _yumioApiService.UpdateOrder(onlineOrderId!.Value, preparedModel, ct);
            if (result == null)
                return Result<YumioCreatedOrderResponse>.CreateFail(Constants.SomethingWentWrong);

            if (!result.IsSuccess)
                return IntegrationResultMapper.FromApiResult(result);

            return Result<YumioCreatedOrderResponse>.CreateSuccess(result.Value);
        }

        public async Task<Result<YumioEvaluationResponse>> Evaluate(IOrderCreateDto orderCreateDto,
            CancellationToken ct = default)
        {
            // Tracks whether the slot was really taken so the finally block releases only what
            // this call holds; after a 30-second timeout nothing is released.
            var acquired = false;
            try
            {
                // If the slot is still busy after 30 seconds, the call fails with the generic
                // message instead of queueing longer.
                acquired = await _slim.WaitAsync(TimeSpan.FromSeconds(30));
                if (!acquired)
                    return Result<YumioEvaluationResponse>.CreateFail(Constants.SomethingWentWrong);
                var req = PrepareEvalModel(orderCreateDto);

                var result = await _yumioApiService.Eval(req, ct);
                if (result == null)
                    return Result<YumioEvaluationResponse>.CreateFail(Constants.SomethingWentWrong);

                if (!result.IsSuccess)
                    return IntegrationResultMapper.ToErrorResult<YumioEvaluationResponse>(result);

                // Only the delivering price from the API response is passed on to callers.
                var evaluationResponse = new YumioEvaluationResponse(result.Value.DeliveringPrice);
                return Result<YumioEvaluationResponse>.CreateSuccess(evaluationResponse);
            }
            catch (Exception ex)
            {
                // Any exception from mapping or the API call is logged here, and control falls
                // through to the generic failure after the finally block.
                _logger.LogError(ex,"Error while evaluate yumio order");
            }
            finally
            {
                // Runs on every return path inside try, including the early failures, so the
                // shared slot is freed for the next evaluation.
                if (acquired)
                    _slim.Release();
            }
            
            return Result<YumioEvaluationResponse>.CreateFail(Constants.SomethingWentWrong);
        }

        public async Task<Result<YumioEvaluationResponse>> EvaluateAsync(YumioEvaluateRequestDto request, CancellationToken ct = default)
        {
            var acquired = false;
            try
            {
                // Cancelling the token makes this wait throw; the exception is caught and logged
                // below, acquired stays false, and the generic failure is returned.
                acquired = await _slim.WaitAsync(TimeSpan.FromSeconds(30), ct);
                if (!acquired)
                    return Result<YumioEvaluationResponse>.CreateFail(Constants.SomethingWentWrong);

                YumioEvalRequest req;

                // UseDatabase chooses the address source: either the stored customer address of
                // OrderId, or the street and coordinates carried on the request itself.
                if (request.UseDatabase)
                {
                    var orderInfo = 
                    await _dbContext.Orders
                        .AsNoTracking()
                        .Where(t => t.Id == request.OrderId)
                        .Select(t => new
                        {
                            t.CustomerAddress
                        })
                        .FirstOrDefaultAsync(ct);

                    // Fails when the order is missing, has no customer address, or the address has
                    // no location, because the evaluation needs coordinates.
                    if (orderInfo?.CustomerAddress?.Location == null)
                        return Result<YumioEvaluationResponse>.CreateFail("Order or customer address not found");
                    
                    req = new YumioEvalRequest
                    {
                        AddressTo = new YumiooEvalAddressDto()
                        {
                            Street = orderInfo.CustomerAddress.Address,
                            Latitude = orderInfo.CustomerAddress.Location.Latitude,
                            Longitude = orderInfo.CustomerAddress.Location.Longitude
                        }
                    };
                }
                else
                {
                    req = new YumioEvalRequest
                    {
                        AddressTo = new YumiooEvalAddressDto()
                        {
                            Street = request.CustomerAddress,
                            Latitude = request.Latitude,
                            Longitude = request.Longitude
                        }
                    };
                }

                // Both branches produce the same request shape, so the API call and result
                // handling are shared.
                var result = await _yumioApiService.Eval(req, ct);
                if (result == null)
                    return Result<YumioEvaluationResponse>.CreateFail(Constants.SomethingWentWrong);

                if (!result.IsSuccess)
                    return IntegrationResultMapper.ToErrorResult<YumioEvaluationResponse>(result);

                var evaluationResponse = new YumioEvaluationResponse(result.Value.DeliveringPrice);
                return Result<YumioEvaluationResponse>.CreateSuccess(evaluationResponse);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error while evaluate yumio order with new DTO");
            }
            finally
            {
                if (acquired)
                    _slim.Release();
            }

            return Result<YumioEvaluationResponse>.CreateFail(Constants.SomethingWentWrong);
        }

        /// <summary>
        /// Rebuilds a create-style request from the stored order so an existing aggregator order
        /// can be updated with its current items, customer and address.
        /// </summary>
        private async Task<YumioCreateOrderRequest> PrepareModel(UpdatedOrderResponse updatedOrderResponse,
            DeliveryAggregatorDto? requestNoor)
        {
            // The projection is untracked, so the DeliveryDetail overrides applied below change
            // only the outgoing request and are not written back by a later save.
            var orderInfo = await _dbContext.Orders
                .AsNoTracking()
                .Where(t => t.Id == updatedOrderResponse.OrderId)
                .Select(t => new
                {
                    t.Customer,
                    t.CustomerAddress,
                    t.DeliveryDetail,
                    t.OrderItems
                })
                .FirstOrDefaultAsync();

            // Distinct keeps the IN list short when the same product appears on several lines.
            var productsIdList = orderInfo.OrderItems.Select(t => t.ProductId).Distinct();
            var products = await _dbContext.Products.Where(t => productsIdList.Contains(t.Id))
                .Select(t => new {t.Id, t.Title, t.ArticulId})
                .ToDictionaryAsync(t => t.Id, t => (t.Title, t.ArticulId));

            // When a DTO is supplied, its payment type, comments and paid flag replace the stored
            // delivery detail values for this request.
            if (requestNoor != null)
            {
                orderInfo.DeliveryDetail.PaymentType = requestNoor.PaymentType;
                orderInfo.DeliveryDetail.CommentToDestination = requestNoor.CommentToDestination;
                orderInfo.DeliveryDetail.CommentToOrigin = requestNoor.CommentToOrigin;
                orderInfo.DeliveryDetail.ProductPaid = requestNoor.ProductPaid;
            }
            
            // Lines with the same product and price are merged and their counts summed. For
            // example, two lines of product 7 at 100 with counts 1 and 2 become one line with
            // count 3, while the same product at 90 stays a separate line.
            return YumioMapper.MapToOrderRequest(
                orderInfo.OrderItems
                    .GroupBy(t => new {t.ProductId, t.Price})
                    .Select(t => new OrderItem()
                    {
                        ProductId = t.Key.ProductId,
                        Price = t.Key.Price,
                        Count = t.Sum(f => f.Count)
                    }),
                orderInfo.Customer,
                orderInfo.CustomerAddress,
                orderInfo.DeliveryDetail,
                products);
        }
        
        private YumioEvalRequest PrepareEvalModel(IOrderCreateDto orderCreateDto)
        {
            return YumioMapper.MapToEvalRequest(orderCreateDto);
        }

        private async Task<YumioCreateOrderRequest> PrepareCreateModel(IOrderCreateDto orderCreateDto)
        {
            // Product ids act as an IN filter, so duplicates do not produce duplicate rows; the
            // dictionary maps each id to its title and articul id for the mapper.
            var productsIdList = orderCreateDto.OrderItems.Select(t => t.ProductId);
            var products = await _dbContext.Products.Where(t => productsIdList.Contains(t.Id))
                .Select(t => new {t.Id, t.Title, t.ArticulId})
                .ToDictionaryAsync(t => t.Id, t => (t.Title, t.ArticulId));

            return YumioMapper.MapToCreateRequest(orderCreateDto, products);
        }

        public async Task HandleStageChanged(AggregatorDeliveryStatusChangedDto deliveryStatusChangedDto)
        {
            // Waits at most 10 seconds for the event slot; if it is still busy, the event is
            // dropped without a log entry and the method returns.
            var available = await _semaphore.WaitAsync(TimeSpan.FromSeconds(10));
            if (!available)
                return;

            try
            {
                await HandleStateChangedInner(deliveryStatusChangedDto);
            }
            catch (Exception ex)
            {
                // Exceptions from the inner handler are logged with the online order id rather
                // than passed to the caller.
                _logger.LogError(ex,"Error while handle yumio state OnlineOrderId:{OnlineOrderId}", deliveryStatusChangedDto.OnlineOrderId);
            }
            finally
            {
                // Reached only when the slot was acquired, because the early return above happens
                // before the try block.
                _semaphore.Release();
            }
        }

        private async Task HandleStateChangedInner(AggregatorDeliveryStatusChangedDto deliveryStatusChangedDto)
        {
            _logger.LogInformation("Aggregator:{Aggregator} order stage changed evenet with online order id {OnlineOrderId} and DisplayId:{DisplayId}",
                deliveryStatusChangedDto.Aggregator, deliveryStatusChangedDto.OnlineOrderId, deliveryStatusChangedDto.DisplayId);
            
            // Tracked query with DeliveryDetail included, since its Stage is changed and saved
            // below.
            var order = await _dbContext.Orders
                .Include(t => t.DeliveryDetail)
                .FirstOrDefaultAsync(t => t.OnlineOrderId == deliveryStatusChangedDto.OnlineOrderId);

            if (order == null)
            {
                _logger.LogWarning("order with online order id {OnlineOrderId} not found", deliveryStatusChangedDto.OnlineOrderId);
                return;
            }
            
            if (order.DeliveryDetail == null)
            {
                _logger.LogWarning("order with Id {OrderId} Noor detail not found", order.Id);
                return;
            }
            
            // Casting an int to the enum never fails, so IsDefined below is what rejects stage
            // numbers the enum does not name.
            var yumioStage = (YumioStage)deliveryStatusChangedDto.Stage;

            if (!Enum.IsDefined(yumioStage))
            {
                _logger.LogWarning("Yumio stage for {OnlineOrderId} is not defined stage is {Stage}", deliveryStatusChangedDto.OnlineOrderId, deliveryStatusChangedDto.Stage);
                return;
            }
            
            // A repeated stage skips the save and the hub broadcast but still records a
            // StatusChanged event in the store.
            if (order.DeliveryDetail.Stage == deliveryStatusChangedDto.Stage)
            {                
                _logger.LogWarning("Not notified stage equals Stage:{Stage} OrderNumber:{OrderNumber}",
                    deliveryStatusChangedDto.Stage, order.OrderNumber);
                
                _store.AddEvent(order.Id, order.OnlineOrderId!.Value, order.OrderNumber, DeliveryAggregatorEventType.StatusChanged);
                return;
            }
            
            var savedSuccess = false;
            var tryCount = 0;
            // The new stage is set once before the loop; after a conflict the catch block
            // re-applies it, because reloading overwrites the entity with database values.
            order.DeliveryDetail!.Stage = deliveryStatusChangedDto.Stage;
            // Makes up to three SaveChanges attempts. For example, a conflict on the first try
            // sets tryCount to 1 and reloads the entries; a clean second try then ends the loop
            // with savedSuccess true and tryCount 2.
            while (savedSuccess == false && tryCount < 3)
            {
                tryCount++;
                try
                {
                    await _dbContext.SaveChangesAsync();
                    savedSuccess = true;
                }
                catch (DbUpdateConcurrencyException ex)
                {
                    _logger.LogWarning(ex, "Concurrency while updating Noor stage for order {OrderId}, try {Try}", order.Id, tryCount);

                    // Each conflicting entry is refreshed from the database. A DeliveryDetail then
                    // gets the incoming stage again and is marked Modified so the next save writes
                    // it; other entities keep the reloaded values.
                    foreach (var entry in ex.Entries)
                    {
                        if (entry.Entity is DeliveryDetail t)
                        {
                            await entry.ReloadAsync();
                            t.Stage = deliveryStatusChangedDto!.Stage;
                            entry.State = EntityState.Modified;
                        }
                        else
                        {
                            await entry.ReloadAsync();
                        }
                    }
                }
            }
            
            // After three conflicting attempts the stage is left unsaved, and neither the store
            // nor any client is notified.
            if (!savedSuccess)
            {
                _logger.LogError("Could not save Noor stage for order {OrderId} after {TryCount} tries", order.Id, tryCount);
                return;
            }
            
            // The event store entry and the broadcast happen only after the stage is persisted, so
            // listeners see the saved value.
            _store.AddEvent(order.Id, order.OnlineOrderId!.Value, order.OrderNumber, DeliveryAggregatorEventType.StatusChanged);
            
            var @event = new DeliveryAggregatorStatusUpdatedEvent(order.Id, order.DeliveryDetail.Stage);
            // Broadcasts to every connected hub client, separately from the terminal-specific
            // message below.
            await _hubContext.Clients.All.SendAsync("DeliveryAggregatorStatusChanged", @event);
            
            // Terminal notification is wrapped on its own, so a failure here is logged without
            // undoing the saved stage or the broadcast already sent.
            try
            {
                _logger.LogWarning("Notify to terminals stage equals Stage:{Stage} OrderNumber:{OrderNumber}",
                    deliveryStatusChangedDto.Stage, order.OrderNumber);
                
                // Targets only terminals that opted in to aggregator notifications and have a
                // non-blank SignalR connection id; with none, the method returns before building
                // the order DTO.
                var connections = await _dbContext.Terminals
                    .Where(t => t.AcceptDeliveryAggregatorNotification)
                    .Select(t => t.ConnectionId)
                    .Where(t => !string.IsNullOrWhiteSpace(t))
                    .ToListAsync();

                if (!connections.Any())
                    return;

                // Projects the order into the DTO that terminals consume. The incoming stage and
                // the delivery detail's external display id are taken from memory, while the
                // worker name is read through a subquery on WorkerCreateId.
                var deliveryOrder = await _dbContext.Orders
                    .Select(t => new DeliverOrderDTO()
                    {
                        Address = t.CustomerAddress!.Address!,
                        Created = t.Created,
                        DeliveryAggregator = new DeliveryAggregatorStageDto(deliveryStatusChangedDto.Stage, DeliveryAggregatorType.Yumio, order.DeliveryDetail.ExternalDisplayId),
                        WorkerFIO = t.WorkerCreateId != null ? _dbContext.Workers.Where(a => a.Id == t.WorkerCreateId.Value).Select(a => a.Name).FirstOrDefault() : null,
                        WorkerCreatedId = t.WorkerCreateId,
                        CourierId = t.CourierId,
                        DeliveryPrice = t.DeliverPrice,
                        ExternalName = t.ExternalName,
                        ExternalOrderType = t.ExternalOrder,
                        PhoneNumber = t.Customer.PhoneNumber,
                        OrderNumber = t.OrderNumber,
                        ExternalPaymentStatus = t.ExternalPaymentStatus,
                        Total = t.Total,
                        Printed = t.ChequePrinted,
                        Status = t.OrderStatus,
                        OrderId = t.Id,
                        ArticulId = t.ArticulId
                    })
                    .FirstOrDefaultAsync(t => t.OrderId == order.Id);

                foreach (var connection in connections)
                {
                    // Each opted-in terminal receives the same DTO individually by its connection
                    // id.
                    await _hubContext.Clients.Client(connection).SendAsync("DeliveryAggregatorUnableFindCourier", deliveryOrder);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error while try update delivery aggregator status");
            }
        }

        /// <summary>
        /// Requires the order to exist and to have a delivery detail and an online order id; the
        /// API cancel call must succeed before the local stage is changed.
        /// </summary>
        public async Task<Result> CancelAsync(int orderId, CancellationToken ct)
        {
            var orderData = await _dbContext.Orders
                .Where(t => t.Id == orderId)
                .Include(t => t.DeliveryDetail)
                .FirstOrDefaultAsync();

            // A missing order gets EntityNotFound, while a missing detail or online id gets the
            // generic failure.
            if (orderData == null)
                return Result.CreateFail(Constants.EntityNotFound);
            
            if (orderData.DeliveryDetail == null || !orderData.OnlineOrderId.HasValue)
                return Result.CreateFail(Constants.SomethingWentWrong);
            
            var result = await _yumioApiService.CancelOrder(orderData.OnlineOrderId!.Value, ct);
            if (result == null)
                return Result<YumioEvaluationResponse>.CreateFail(Constants.SomethingWentWrong);

            if (!result.IsSuccess)
                return IntegrationResultMapper.ToErrorResult<YumioEvaluationResponse>(result);
            
            // After a successful cancel, the stage is set to the fixed value 4 and saved through
            // the tracked entity loaded above.
            orderData.DeliveryDetail!.Stage = 4;
            await _dbContext.SaveChangesAsync();
            return Result.Success;
        }
    }
}
