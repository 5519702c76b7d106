/*
 * Connects stored orders to a delivery provider through the synchronization API client, and keeps
 * each order's delivery stage in step with the provider. Outgoing calls (create, update, evaluate,
 * reorder, detail, cancel) first build a NoorEvalRequest, either from a create DTO or from an
 * order loaded from the database, and then pass the client's result back as a Result. Incoming
 * stage notifications go through HandleStageChanged. It saves the new stage, records an event in
 * the store and broadcasts the change over the SignalR hub. Evaluate and ReorderAsync share one
 * static semaphore, so across every instance only one of those calls talks to the provider at a
 * time.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Events;
using TelviDor.Shared.Responses;
using TelviDor.Synchronization.Api.Contracts;
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.Synchronization.Api.Contracts.Models.Noor;
using TelviDor.WebApi.Hubs;
using TelviDor.WebApi.Mapper;
using TelviDor.WebApi.Stores;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using NoorDetailStop = TelviDor.Shared.DTO.NoorDetailStop;
using NoorDetailDistance = TelviDor.Shared.DTO.NoorDetailDistance;
using NoorDetailPricing = TelviDor.Shared.DTO.NoorDetailPricing;

namespace TelviDor.WebApi.Services.Noor
{
    public sealed class NoorDeliveryAggregator : INoorDeliveryAggregator
    {
        private readonly TelviDorDbContext _dbContext;
        /// <summary>
        /// Receives a StatusChanged event for every accepted stage notification, whether or not the
        /// stage actually changed.
        /// </summary>
        private readonly DeliveryAggregatorEventStore _store;
        private readonly ISynchronizationApiClient _client;
        /// <summary>
        /// Used both to broadcast to every connected client and to message particular terminals by
        /// their stored connection id.
        /// </summary>
        private readonly IHubContext<CommonHub> _hubContext;
        private readonly ILogger<NoorDeliveryAggregator> _logger;

        public NoorDeliveryAggregator(
            TelviDorDbContext dbContext,
            DeliveryAggregatorEventStore store,
            ISynchronizationApiClient client,
            IHubContext<CommonHub> hubContext,
            ILogger<NoorDeliveryAggregator> logger)
        {
            _dbContext = dbContext;
            _store = store;
            _client = client;
            _hubContext = hubContext;
            _logger = logger;
        }

        /// <summary>
        /// Builds the request from the create DTO, with product titles and ArticulIds looked up,
        /// and sends it. This call does not wait on the semaphore. On failure, the client's error
        /// code and message are passed through unchanged.
        /// </summary>
        public async Task<Result<NoorOrderCreatedResponse>> CreateAsync(IOrderCreateDto orderCreateDto, CancellationToken ct)
        {
            var model = await PrepareModel(orderCreateDto);

            var resultResponse = await _client.CreateNoorOrder(model, ct);

            return resultResponse.Success
                ? Result<NoorOrderCreatedResponse>.CreateSuccess(resultResponse.Value!)
                : Result<NoorOrderCreatedResponse>.CreateFail(resultResponse.ErrorCode, resultResponse.Error);
        }

        /// <summary>
        /// Rebuilds the request from the stored order, with the request's courier options layered
        /// over the stored ones, then sends it keyed by the order's online id. The order must
        /// already have an online order id, because `.Value` is read from it without a check.
        /// </summary>
        public async Task<Result<NoorOrderCreatedResponse>> UpdateAsync(
            Telvidor.Application.Contract.Models.UpdatedOrderResponse updatedOrderResponse,
            DeliveryAggregatorDto? requestNoor,
            CancellationToken ct)
        {
            var preparedModel = await PrepareModel(updatedOrderResponse.OrderId, requestNoor);

            var onlineOrderId = await _dbContext.Orders
                .Where(t => t.Id == updatedOrderResponse.OrderId)
                .Select(t => t.OnlineOrderId)
                .FirstOrDefaultAsync(ct);

            // The online id is read in a separate query because the projection inside PrepareModel
            // does not return it.
            var resultResponse = await _client.UpdateNoorOrder(onlineOrderId!.Value, preparedModel, ct);

            return resultResponse.Success
                ? Result<NoorOrderCreatedResponse>.CreateSuccess((NoorOrderCreatedResponse)resultResponse.Value!)
                : Result<NoorOrderCreatedResponse>.CreateFail(resultResponse.ErrorCode, resultResponse.Error);
        }

        /// <summary>
        /// Static with a count of 1, so it is shared by every instance of the class in the process,
        /// whatever the DI scope. Callers wait at most 30 seconds and then get a generic fail.
        /// </summary>
        private static SemaphoreSlim _slim = new(1);

        /// <summary>
        /// Uses the same request builder as CreateAsync, but goes through the gated, exception-free
        /// evaluation path.
        /// </summary>
        public Task<Result> Evaluate(IOrderCreateDto orderCreateDto) => Evaluate(() => PrepareModel(orderCreateDto));

        /// <summary>
        /// The desktop's quote (as Yumio's): with UseDatabase from the stored order (its address,
        /// customer, items and delivery detail, the request's courier options over the stored
        /// ones), else for the address given, with no items.
        /// </summary>
        public Task<Result> Evaluate(NoorEvaluateRequestDto request) => Evaluate(async () => request.UseDatabase
            ? await PrepareModel(request.OrderId!.Value, request.DeliveryAggregator)
            : new NoorEvalRequest
            {
                DeliveryAddress = new DeliveryAddressDto { Address = request.AddressData?.Address, Latitude = request.AddressData?.Latitude ?? 0, Longitude = request.AddressData?.Longitude ?? 0 },
                CommentToDestination = request.DeliveryAggregator?.CommentToDestination,
                CommentToOrigin = request.DeliveryAggregator?.CommentToOrigin,
                PaymentType = request.DeliveryAggregator?.PaymentType,
                DeliveryOption = new DeliveryOptionsDto { ProductPaid = request.DeliveryAggregator?.ProductPaid ?? false },
                Items = Array.Empty<BaseOrderItemRequest>()
            });

        /// <summary>
        /// Asks the provider for a delivery quote without creating a delivery. Any failure,
        /// including a null or unsuccessful response or a request that cannot be built, is
        /// returned as a generic fail and never as an exception (building it inside the try lets
        /// the finally free the gate).
        /// </summary>
        private async Task<Result> Evaluate(Func<Task<NoorEvalRequest>> prepareModel)
        {
            // On timeout the method returns before the try, so Release runs only after a
            // successful WaitAsync. That keeps the semaphore count from going above 1.
            if (!await _slim.WaitAsync(TimeSpan.FromSeconds(30)))
                return Result.CreateFail(Constants.SomethingWentWrong);

            try
            {
                var model = await prepareModel();
                var rs = await _client.EvaluateNoorOrder(model);

                // `?.` together with `!= true` treats both a null response and an unsuccessful one
                // as a generic fail. Unlike CreateAsync, the provider's own error is not passed
                // through.
                if (rs?.Success != true)
                    return Result.CreateFail(Constants.SomethingWentWrong);

                var response = rs.Value!;

                // TimeSpan вычисления
                var nowOffset = DateTimeOffset.UtcNow;

                // Both remaining times are measured from the one nowOffset taken above, which is
                // also returned as serverTimeUtc, so all three values agree. For example, an
                // EtaToPu of 12:10:00 with now at 12:07:30 gives 150 seconds.
                TimeSpan? etaToPu = response.EtaToPu.HasValue
                    ? response.EtaToPu.Value - nowOffset
                    : null;

                TimeSpan? etaToDel = response.EtaToDel.HasValue
                    ? response.EtaToDel.Value - nowOffset
                    : null;

                // The absolute ETAs are returned alongside the server time they were measured
                // against. The remaining seconds are truncated by the int cast, so 90.9 becomes
                // 90, and Math.Max clamps an ETA already in the past to 0 instead of a negative
                // number.
                var dto = new NoorEvaluationResponse(
                    totalDeliveryPrice: response.TotalDeliveryPrice,
                    additionalFixedPrice: response.AdditionalFixedPrice,
                    etaToPu: response.EtaToPu,
                    etaToDel: response.EtaToDel,
                    orderDistance: response.OrderDistance,
                    deadHeadDistance: response.DeadHeadDistance,
                    evaluatedStage: response.EvaluatedStage,
                    serverTimeUtc: nowOffset,

                    remainingToPuSec: etaToPu.HasValue ? (int?)Math.Max(0, (int)etaToPu.Value.TotalSeconds) : null,
                    remainingToDelSec: etaToDel.HasValue ? (int?)Math.Max(0, (int)etaToDel.Value.TotalSeconds) : null
                );

                return Result<NoorEvaluationResponse>.CreateSuccess(dto);
            }
            catch (Exception e)
            {
                // Any exception, including one thrown while building the request, is logged here.
                // The finally then frees the gate and execution falls through to the generic fail
                // below.
                _logger.LogError(e,"Noor evaluate error");
            }
            finally
            {
                _slim.Release();
            }

            return Result.CreateFail(Constants.SomethingWentWrong);
        }

        /// <summary>
        /// Loads the order untracked, projecting only the customer, address, delivery detail and
        /// items. The order must exist, because `order!` is dereferenced straight away.
        /// </summary>
        private async Task<NoorEvalRequest> PrepareModel(
            int orderId,
            DeliveryAggregatorDto? requestNoor)
        {
            var order = await _dbContext.Orders
                .AsNoTracking()
                .Where(t => t.Id == orderId)
                .Select(t => new { t.Customer, t.CustomerAddress, t.DeliveryDetail, t.OrderItems })
                .FirstOrDefaultAsync();

            // Distinct keeps the product id list short; Contains on it becomes a SQL IN clause.
            var productsIdList = order!.OrderItems.Select(t => t.ProductId).Distinct();

            // Maps product id to (Title, ArticulId) so the mapper can name each item without
            // querying again. An id with no product row is simply absent from the dictionary.
            var productDictionary = await _dbContext.Products
                .Where(t => productsIdList.Contains(t.Id))
                .Select(t => new
                {
                    t.Id,
                    t.Title,
                    t.ArticulId
                })
                .ToDictionaryAsync(t => t.Id, t => (t.Title, t.ArticulId));

            // All four fields are replaced, even with null values from the request. The order was
            // loaded with AsNoTracking and nothing here saves, so the overrides live only in this
            // in-memory copy.
            if (requestNoor is not null)
            {
                order.DeliveryDetail.PaymentType = requestNoor.PaymentType;
                order.DeliveryDetail.CommentToDestination = requestNoor.CommentToDestination;
                order.DeliveryDetail.CommentToOrigin = requestNoor.CommentToOrigin;
                order.DeliveryDetail.ProductPaid = requestNoor.ProductPaid;
            }

            // Lines are merged only when both product and price match. Two lines of product 5 at
            // price 100, with counts 1 and 2, become one item with count 3, while a line of
            // product 5 at 120 stays separate.
            var model = order.OrderItems.GroupBy(t => new { t.ProductId, t.Price })
                .Select(t => new OrderItem
                {
                    ProductId = t.Key.ProductId,
                    Count = t.Sum(f => f.Count),
                    Price = t.Key.Price
                });

            return NoorMapper.MapToNoorEvalRequest(
                model,
                order.Customer, order.CustomerAddress, order.DeliveryDetail,
                productDictionary);
        }

        /// <summary>
        /// For a new order, items are neither grouped nor de-duplicated here; the DTO goes to the
        /// mapper as is. Duplicate ids do no harm in the Contains lookup.
        /// </summary>
        private async Task<NoorEvalRequest> PrepareModel(IOrderCreateDto orderCreateDto)
        {
            var productsIdList = orderCreateDto.OrderItems.Select(t => t.ProductId);

            var productDictionary =
                await _dbContext.Products
                    .Where(t => productsIdList.Contains(t.Id))
                    .Select(t => new
                    {
                        t.Id,
                        t.Title,
                        t.ArticulId
                    })
                    .ToDictionaryAsync(t => t.Id, t => (t.Title, t.ArticulId));

            return NoorMapper.MapToNoorEvalRequest(orderCreateDto, productDictionary);
        }

        /// <summary>
        /// The existence check comes before the semaphore, so an unknown order fails with
        /// EntityNotFound without waiting on the gate. A found order must have an online order id.
        /// </summary>
        public async Task<Result<ReOrderNoorResponse>> ReorderAsync(int orderId, CancellationToken ct)
        {
            var order = await _dbContext.Orders
                .Select(o => new { o.Id, o.OnlineOrderId })
                .FirstOrDefaultAsync(t => t.Id == orderId, ct);

            if (order == null)
                return Result<ReOrderNoorResponse>.CreateFail(Constants.EntityNotFound);

            if (!await _slim.WaitAsync(TimeSpan.FromSeconds(30)))
                return Result<ReOrderNoorResponse>.CreateFail(Constants.SomethingWentWrong);
            try
            {
                var rs = await _client.NoorReOrder(order.OnlineOrderId!.Value, ct);

                if (rs == null)
                    return Result<ReOrderNoorResponse>.CreateFail(Constants.SomethingWentWrong);

                // A null response gives a generic fail, while an unsuccessful one carries the
                // provider's error code and message.
                if (!rs.Success)
                    return Result<ReOrderNoorResponse>.CreateFail(rs.ErrorCode, rs.Error);

                // The first query was a projection and is not tracked, so the order is loaded
                // again with its DeliveryDetail to set the stage to Created and save it.
                var orderEntity = await _dbContext.Orders.Include(t => t.DeliveryDetail).FirstOrDefaultAsync(t => t.Id == orderId, ct);

                orderEntity.DeliveryDetail.Stage = (int)NoorStage.Created;

                await _dbContext.SaveChangesAsync(ct);

                return Result<ReOrderNoorResponse>.CreateSuccess(new ReOrderNoorResponse()
                {
                    Stage = (NoorStage)orderEntity.DeliveryDetail.Stage
                });
            }
            catch (Exception e)
            {
                _logger.LogError(e,"Noor reorder error");
            }
            finally
            {
                _slim.Release();
            }

            // Reached only when an exception was logged above.
            return Result<ReOrderNoorResponse>.CreateFail(Constants.SomethingWentWrong);
        }

        /// <summary>
        /// Every failure is logged and swallowed; this method never throws. An unknown order, a
        /// missing delivery detail or an undefined stage each cause a warning and an early return,
        /// with nothing recorded or broadcast.
        /// </summary>
        public async Task HandleStageChanged(AggregatorDeliveryStatusChangedDto noorStatusChangedDto)
        {
            try
            {
                // 1. Загружаем заказ с DeliveryDetail
                var order = await _dbContext.Orders
                    .Include(t => t.DeliveryDetail)
                    .FirstOrDefaultAsync(t => t.OnlineOrderId == noorStatusChangedDto.OnlineOrderId);

                if (order == null)
                {
                    _logger.LogWarning(
                        "order with online order id {OnlineOrderId} not found",
                        noorStatusChangedDto.OnlineOrderId);
                    return;
                }

                if (order.DeliveryDetail == null)
                {
                    _logger.LogWarning(
                        "order with Id {OrderId} Noor detail not found",
                        order.Id);
                    return;
                }

                // ВАЛИДАЦИЯ: Проверяем что статус существует в enum
                var stageEnum = (NoorStage)noorStatusChangedDto.Stage;

                // The cast succeeds for any int, so IsDefined is what rejects a value such as 999
                // that names no NoorStage member.
                if (!Enum.IsDefined(stageEnum))
                {
                    _logger.LogWarning(
                        "Noor stage for {OnlineOrderId} is not defined stage is {Stage}",
                        noorStatusChangedDto.OnlineOrderId,
                        noorStatusChangedDto.Stage);
                    return;
                }

                // 2. Проверяем идентичность текущего статуса и нового
                if (order.DeliveryDetail.Stage == noorStatusChangedDto.Stage)
                {
                    // An unchanged stage still records an event, but nothing is saved and no hub
                    // message is sent.
                    _store.AddEvent(
                        order.Id,
                        order.OnlineOrderId!.Value,
                        order.OrderNumber,
                        DeliveryAggregatorEventType.StatusChanged);
                    return;
                }

                // 3. Обновляем stage в DeliveryDetail
                order.DeliveryDetail.Stage = noorStatusChangedDto.Stage;

                // Concurrency conflicts are retried up to three times in total. If the first save
                // conflicts and the second succeeds, the loop ends with tryCount equal to 2.
                var saved = false;
                var tryCount = 0;

                while (!saved && tryCount < 3)
                {
                    tryCount++;

                    try
                    {
                        await _dbContext.SaveChangesAsync();
                        saved = true;
                    }
                    catch (DbUpdateConcurrencyException cex)
                    {
                        _logger.LogWarning(cex,
                            "Concurrency while updating Noor stage for order {OrderId}, try {Try}",
                            order.Id,
                            tryCount);

                        // Every conflicting entry is refreshed from the database. The
                        // DeliveryDetail then gets the new stage reapplied and is marked Modified,
                        // so the next save writes it against the fresh concurrency values. Other
                        // entries are only reloaded, which drops their pending changes.
                        foreach (var entry in cex.Entries)
                        {
                            if (entry.Entity is DeliveryDetail)
                            {
                                await entry.ReloadAsync();
                                ((DeliveryDetail)entry.Entity).Stage = noorStatusChangedDto.Stage;
                                entry.State = EntityState.Modified;
                            }
                            else
                            {
                                await entry.ReloadAsync();
                            }
                        }
                    }
                }

                // After three failed saves, no event is stored and no broadcast is sent.
                if (!saved)
                {
                    _logger.LogError(
                        "Could not save Noor stage for order {OrderId} after {TryCount} tries",
                        order.Id,
                        tryCount);
                    return;
                }

                // OnlineOrderId has a value here because the order was found by matching it.
                _store.AddEvent(
                    order.Id,
                    order.OnlineOrderId.Value,
                    order.OrderNumber,
                    DeliveryAggregatorEventType.StatusChanged);

                var dto = new DeliveryAggregatorStatusUpdatedEvent(
                    order.Id,
                    order.DeliveryDetail.Stage);
                // Every connected client is told of the saved stage, whatever it is.
                await _hubContext.Clients.All.SendAsync("DeliveryAggregatorStatusChanged", dto);

                // Only a FullCanceled stage goes on to warn terminals.
                if (order.DeliveryDetail.Stage != (int)NoorStage.FullCanceled)
                    return;

                // Failures from here on are logged separately. By this point the stage is already
                // saved, recorded and broadcast.
                try
                {
                    // Only terminals that opted in and have a non-blank connection id are
                    // messaged.
                    var terminalConnectionIds = await _dbContext.Terminals
                        .Where(t => t.AcceptDeliveryAggregatorNotification)
                        .Select(t => t.ConnectionId)
                        .Where(t => !string.IsNullOrWhiteSpace(t))
                        .ToListAsync();

                    if (!terminalConnectionIds.Any())
                        return;

                    // One summary of the order, with the creating worker's name found by a
                    // subquery, is built once and sent to each terminal. If the order row cannot
                    // be projected, null is sent.
                    var orderDto = await _dbContext.Orders
                        .Select(t => new DeliverOrderDTO()
                        {
                            Address = t.CustomerAddress.Address,
                            Created = t.Created,
                            DeliveryAggregator = new DeliveryAggregatorStageDto(
                                t.DeliveryDetail.Stage,
                                t.DeliveryDetail.AggregatorType,
                                t.DeliveryDetail.ExternalDisplayId),
                            WorkerCreatedId = t.WorkerCreateId,
                            WorkerFIO = t.WorkerCreateId.HasValue
                                ? _dbContext.Workers.Where(a => a.Id == t.WorkerCreateId.Value).Select(a => a.Name)
                                    .FirstOrDefault()
                                : null,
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
                            OrderId = t.Id
                        })
                        .FirstOrDefaultAsync(t => t.OrderId == order.Id);

                    // Messages go out one terminal at a time. An exception stops the remaining
                    // sends and is caught below.
                    foreach (var connectionId in terminalConnectionIds)
                        await _hubContext.Clients.Client(connectionId)
                            .SendAsync("DeliveryAggregatorUnableFindCourier", orderDto);
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Error while try update delivery aggregator status");
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e,"Error while update order noor stage {NoorStatus} online id {Id}",noorStatusChangedDto.Stage,noorStatusChangedDto.OnlineOrderId);
            }
        }

        /// <summary>
        /// An order that does not exist gives EntityNotFound, while an order with no delivery
        /// detail or no online id gives a generic fail.
        /// </summary>
        public async Task<Result<NoorOrderDto>> GetNoorDetail(int orderId, CancellationToken ct)
        {
            var orderData = await _dbContext.Orders.Where(t => t.Id == orderId)
                .Select(t => new
                {
                    t.OnlineOrderId,
                    t.DeliveryDetail
                })
                .FirstOrDefaultAsync(ct);

            if (orderData == null)
                return Result<NoorOrderDto>.CreateFail(Constants.EntityNotFound);

            if (orderData.DeliveryDetail == null || !orderData.OnlineOrderId.HasValue)
                return Result<NoorOrderDto>.CreateFail(Constants.SomethingWentWrong);

            // Exceptions from the client call and from the mapping are logged at information level
            // and become a generic fail.
            try
            {
                var rs = await _client.GetNoorDetail(orderData.OnlineOrderId.Value, ct);

                if (rs.Success)
                    return Result<NoorOrderDto>.CreateSuccess(ToNoorDetail(rs.Value!));

                return Result<NoorOrderDto>.CreateFail(rs.ErrorCode, rs.Error);
            }
            catch (Exception e)
            {
                _logger.LogInformation(e, "Что то пошло не так при получении данных о noor");
            }

            return Result<NoorOrderDto>.CreateFail(Constants.SomethingWentWrong);
        }

        /// <summary>
        /// Copies the provider detail field by field into the shared DTO types. The nested
        /// Destination, Origin, their Client, Distance and Pricing objects are read without null
        /// checks, so a null one throws into GetNoorDetail's catch.
        /// </summary>
        private NoorOrderDto ToNoorDetail(NoorDetailDto noorDetailDto)
        {
            return new NoorOrderDto
            {
                DisplayId = noorDetailDto.DisplayId,
                Destination = new NoorDetailStop
                {
                    Address = noorDetailDto.Destination.Address,
                    Apartment = noorDetailDto.Destination.Apartment,
                    Client = new NoorClientDetailDto
                    {
                        Name = noorDetailDto.Destination.Client.Name,
                        Phone = noorDetailDto.Destination.Client.Phone
                    },
                    Comment = noorDetailDto.Destination.Comment,
                    DoorPhone = noorDetailDto.Destination.DoorPhone,
                    Entrance = noorDetailDto.Destination.Entrance,
                    Floor = noorDetailDto.Destination.Floor,
                    Id = noorDetailDto.Destination.Id
                },
                Id = noorDetailDto.Id,
                Distance = new NoorDetailDistance()
                {
                    DeadHead = noorDetailDto.Distance.DeadHead,
                    InitialDeadHeadDistance = noorDetailDto.Distance.InitialDeadHeadDistance,
                    Order = noorDetailDto.Distance.Order
                },
                Origin = new NoorDetailStop
                {
                    Address = noorDetailDto.Origin.Address,
                    Apartment = noorDetailDto.Origin.Apartment,
                    Client = new NoorClientDetailDto
                    {
                        Name = noorDetailDto.Origin.Client.Name,
                        Phone = noorDetailDto.Origin.Client.Phone
                    },
                    Comment = noorDetailDto.Origin.Comment,
                    DoorPhone = noorDetailDto.Origin.DoorPhone,
                    Entrance = noorDetailDto.Origin.Entrance,
                    Floor = noorDetailDto.Origin.Floor,
                    Id = noorDetailDto.Origin.Id
                },
                PaymentType = noorDetailDto.PaymentType,
                Pricing = new NoorDetailPricing()
                {
                    Order = noorDetailDto.Pricing.Order,
                    AdditionalFixedPrice = noorDetailDto.Pricing.AdditionalFixedPrice,
                    DeadHead = noorDetailDto.Pricing.DeadHead,
                    DoorToDoor = noorDetailDto.Pricing.DoorToDoor,
                    Products = noorDetailDto.Pricing.Products,
                    Total = noorDetailDto.Pricing.Total,
                    WaitPrice = noorDetailDto.Pricing.WaitPrice
                },
                Reason = noorDetailDto.Reason,
                Stage = noorDetailDto.Stage,
                VendorId = noorDetailDto.VendorId
            };
        }

        /// <summary>
        /// The order is loaded tracked with its DeliveryDetail, so the stage set after a successful
        /// cancel is written by SaveChangesAsync.
        /// </summary>
        public async Task<Result> CancelNoor(int orderId, CancellationToken ct)
        {
            var orderData = await _dbContext.Orders.Where(t => t.Id == orderId)
                .Include(t => t.DeliveryDetail)
                .FirstOrDefaultAsync();

            if (orderData == null)
                return Result.CreateFail(Constants.EntityNotFound);

            if (orderData.DeliveryDetail == null || !orderData.OnlineOrderId.HasValue)
                return Result.CreateFail(Constants.SomethingWentWrong);

            try
            {
                var rs = await _client.CancelNoor(orderData.OnlineOrderId.Value, ct);

                // On a provider failure the stored stage is left as it was, and the provider's
                // error is returned.
                if (!rs.Success)
                    return Result<NoorOrderDto>.CreateFail(rs.ErrorCode, rs.Error);

                // No hub message or terminal warning is sent from here. A later notification
                // carrying FullCanceled then matches the stored stage and takes the unchanged path
                // in HandleStageChanged.
                orderData.DeliveryDetail.Stage = (int)NoorStage.FullCanceled;

                await _dbContext.SaveChangesAsync();

                return Result.Success;
            }
            catch (Exception e)
            {
                _logger.LogInformation(e, "Что то пошло не так при получении данных о noor");
            }

            return Result.CreateFail(Constants.SomethingWentWrong);
        }
    }
}
