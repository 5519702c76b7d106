/*
 * Serves HTTP endpoints for call-center orders. They search orders held by the synchronization
 * service and link them to local rows, list open local orders with their latest outbox status, and
 * create, update, close and cancel orders. Creation and updates go through the order manager,
 * searching and cancelling call the synchronization API client, and the other steps read and write
 * the database context directly. Closing and cancelling both need an open shift for the worker
 * taken from the request header, and they stamp that shift on the order. Cancelling bumps the
 * order version and notifies the remote side first; only then does it add an outbox row and save,
 * so a refused remote cancel saves nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.WebApi.Extenstions;
using TelviDor.WebApi.Services;
using TelviDor.WebApi.Stores;
using Telvidor.Application.Contract.Services;
using TelviDor.Synchronization.Api.Contracts;
using TelviDor.Synchronization.Api.Contracts.Interfaces;
using TelviDor.Synchronization.Api.Contracts.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.Controllers
{
    /// <summary>
    /// GetWorkerIdFromRequestHeader is not declared here, so it comes from BaseController; every
    /// write endpoint uses it as the acting worker.
    /// </summary>
    public class CallCenterOrderController : BaseController
    {
        private readonly ICallCenterOrderManager _callCenterOrderManager;
        private readonly ISynchronizationApiClient _synchronizationApiClient;
        private readonly TelviDorDbContext _dbContext;
        /// <summary>
        /// Only used while building the active list, to turn a restaurant id into its title.
        /// </summary>
        private readonly FoodPointsStore _foodPointsStore;
        private readonly IShiftQueryService _shiftService;
        private readonly ILogger<CallCenterOrderController> _logger;
        public CallCenterOrderController(TelviDorDbContext telviDorDbContext,
            FoodPointsStore foodPointsStore,
            IShiftQueryService shiftService,
            ICallCenterOrderManager callCenterOrderManager,
            ISynchronizationApiClient synchronizationApiClient,
            ILogger<CallCenterOrderController> logger)
        {
            _callCenterOrderManager = callCenterOrderManager;
            _synchronizationApiClient = synchronizationApiClient;
            _dbContext = telviDorDbContext;
            _foodPointsStore = foodPointsStore;
            _shiftService = shiftService;
            _logger = logger;
        }

        /// <summary>
        /// Paging arguments go to the remote service as given; this method only adds the local
        /// order id to each returned item.
        /// </summary>
        [HttpGet("filter")]
        public async Task<PaginationObject<CallCenterFilteredOrderDto>> FilterOrder(
            string orderNumber,
            string customerPhoneNumber,
            int currentPage,
            int pageSize)
        {
            try
            {
                var result = await _synchronizationApiClient.FilterOrders(orderNumber, customerPhoneNumber, currentPage, pageSize);
                if (result != null)
                {
                    // This stays a deferred sequence, and EF translates Contains into an IN list
                    // over the remote ids, so only matching local rows are fetched.
                    var onlineOrdersIdList = result.Items.Select(t => t.OrderId);
                    var localOrdersMatchToOnlineOrder = await _dbContext.Orders
                        .Where(f => f.OnlineOrderId.HasValue && onlineOrdersIdList.Contains(f.OnlineOrderId.Value))
                        .Select(t => new { t.Id, t.OnlineOrderId.Value })
                        .ToListAsync();

                    foreach (var item in result.Items)
                    {
                        // A remote item with OrderId 17 and a local row with OnlineOrderId 17 and
                        // Id 5 gives EvnovikOrderId 5; with no local match the value is 0.
                        var localOrder = localOrdersMatchToOnlineOrder.FirstOrDefault(t => t.Value == item.OrderId);
                        item.EvnovikOrderId = localOrder == null ? 0 : localOrder.Id;
                    }

                    // ItemsCount is the remote total, not the size of this page, so the client can
                    // still page through the results.
                    return new PaginationObject<CallCenterFilteredOrderDto>
                    {
                        Items = new List<CallCenterFilteredOrderDto>(result.Items),
                        ItemsCount = result.ItemsCount
                    };
                }
                else
                {
                    // A null result becomes a single placeholder row whose text fields carry a
                    // fixed marker string, and ItemsCount is left at its default.
                    return
                        new PaginationObject<CallCenterFilteredOrderDto>
                        {
                            Items = new List<CallCenterFilteredOrderDto>
                            {
                                new CallCenterFilteredOrderDto
                                {
                                    OrderNumber = "Ошибка",
                                    CustomerAddress = "Ошибка",
                                    CustomerPhoneNumber = "Ошибка"
                                }
                            }
                        };
                }
            }
            catch (Exception)
            {
                return new PaginationObject<CallCenterFilteredOrderDto>
                {
                    Items = new List<CallCenterFilteredOrderDto>
                    {
                        new CallCenterFilteredOrderDto
                        {
                            OrderNumber = "Ошибка",
                            CustomerAddress = "Ошибка",
                            CustomerPhoneNumber = "Ошибка"
                        }
                    }
                };
            }
        }

        [HttpGet("active")]
        public async Task<List<GetActiveCallCenterOrderDto>> GetActiveCallCenterOrders()
        {
            // Closed equal to DateTime.MinValue marks an order as still open; only call-center and
            // local orders are listed, and the projection runs inside the SQL query.
            var activeOrdersQueryable =
                    _dbContext.Orders
                    .Where(x => x.Closed == DateTime.MinValue)
                    .Where(x => x.OrderType == OrderType.CallCenter || x.OrderType == OrderType.LocalOrder)
                    .Select(x => new GetActiveCallCenterOrderDto
                    {
                        CreatedAt = x.Created,
                        Id = x.Id,
                        OrderNumber = x.OrderNumber,
                        Total = x.Total,
                        CustomerAddress = x.CustomerAddress.Address,
                        CustomerPhoneNumber = x.Customer.PhoneNumber,
                        ArticulId = x.ArticulId,
                        OrderType = x.OrderType,
                        RestaurantId = x.FoodPointId,
                        Version = x.LastAppliedVersion
                    });

            // The first settings row picks both the sort key and the direction for the list.
            var appSettings =  await _dbContext.ApplicationSetting.FirstOrDefaultAsync();

            // Any SortBy value other than CreatedAt falls through to ordering by OrderNumber.
            if (appSettings.SortBy == SortByOrder.CreatedAt)
            {
                activeOrdersQueryable = appSettings.OrderBy == OrderBy.Ascending 
                    ? activeOrdersQueryable.OrderBy(x => x.CreatedAt) 
                    : activeOrdersQueryable.OrderByDescending(x => x.CreatedAt);
            }
            else
            {
                activeOrdersQueryable = appSettings.OrderBy == OrderBy.Ascending
               ? activeOrdersQueryable.OrderBy(x => x.OrderNumber)
               : activeOrdersQueryable.OrderByDescending(x => x.OrderNumber);
            }

            var activeOrders = await activeOrdersQueryable.ToListAsync();

            var ordersIdList = activeOrders.Select(t => t.Id);
            // This loads every outbox row for the listed orders, not just the latest, so the
            // newest version per order is picked in memory below.
            var history = await _dbContext.CallCenterOrdersOutbox
                .Where(t => ordersIdList.Contains(t.OrderId))
                .Select(t => new { t.Status, t.ErrorCode, t.ErrorMessage, t.Version, t.OrderId })
                .ToListAsync();

            var result = await _foodPointsStore.GetFoodPointConnections();
            foreach (var order in activeOrders)
            {
                // A RestaurantId of 0 means no branch has been chosen, and a fixed text is shown
                // in place of a store lookup.
                order.RestaurantName = order.RestaurantId == 0 ? "Филиал не выбран" :  _foodPointsStore.GetFoodPointTitle(order.RestaurantId);                
                // The row with the highest version wins: with outbox versions 1 and 2 for an
                // order, the status comes from version 2. With no outbox row, Status keeps its
                // default.
                var foundOrder = history.OrderByDescending(t => t.Version).FirstOrDefault(t => t.OrderId == order.Id);
                if (foundOrder != null)
                {
                    order.Status = foundOrder.Status;
                    // Error details are filled only for the Error status; other statuses leave
                    // ErrorData unset.
                    if (order.Status == CallCenterOrderOutboxStatus.Error)
                    {
                        order.ErrorData = new GetActiveCallCenterOrderError
                        {
                            Code = foundOrder.ErrorCode,
                            Message = foundOrder.ErrorMessage
                        };
                    }
                }
            }

            return activeOrders;
        }

        [HttpPost]
        public async Task<IActionResult> CreateCallCenterOrder(CompleteCallCenterOrderDto completeCallCenterOrderDto)
        {
            // Call-center orders are always created without the stop-list check, whatever the
            // client sent.
            completeCallCenterOrderDto.SkipStopListChecking = true;
            // A missing, empty or whitespace idempotency id is refused before the manager is
            // called.
            if (string.IsNullOrWhiteSpace(completeCallCenterOrderDto.IdempotencyId))
            {
                return BadRequest(Result.CreateFail("IdempotencyId"));
            }

            // The header value overwrites any WorkerId in the body.
            completeCallCenterOrderDto.WorkerId = GetWorkerIdFromRequestHeader();
            var callCenterOrderProcessingResult = await _callCenterOrderManager.CreateOrder(completeCallCenterOrderDto);
            if (callCenterOrderProcessingResult.IsSuccess)
            {
                return Ok(Result<OrderDtoResponse>.CreateSuccess(callCenterOrderProcessingResult.Value.Map()));
            }
            // The failed manager result is returned whole as the 400 body.
            return BadRequest(callCenterOrderProcessingResult);
        }

        [HttpPut]
        public async Task<IActionResult> UpdateCallCenterOrder(CompleteCallCenterOrderDto completeCallCenterOrderDto)
        {
            // Same preparation as on create: stop-list check off, idempotency id required, worker
            // taken from the header.
            completeCallCenterOrderDto.SkipStopListChecking = true;
            if (string.IsNullOrWhiteSpace(completeCallCenterOrderDto.IdempotencyId))
            {
                return BadRequest(Result.CreateFail("IdempotencyId"));
            }

            completeCallCenterOrderDto.WorkerId = GetWorkerIdFromRequestHeader();
            var result = await _callCenterOrderManager.UpdateOrder(completeCallCenterOrderDto);

            if (result.IsSuccess)
            {
                return Ok(Result<OrderDtoResponse>.CreateSuccess(result.Value.Map()));
            }
            return BadRequest(result);
        }

        [HttpPost("{orderId}/close")]
        public async Task<IActionResult> CloseCallCenterOrder(int orderId)
        {
            // As on cancel: an id the server does not hold is refused (attaching it would fail the save).
            if (!await _dbContext.Orders.AnyAsync(x => x.Id == orderId))
            {
                return BadRequest(Result.CreateFail(Constants.EntityNotFound));
            }

            // The shift check comes after the existence check, so an unknown id is reported first.
            var workerId = GetWorkerIdFromRequestHeader();
            var shiftResult = await _shiftService.GetAppropriateShift(workerId);
            if (!shiftResult.IsSuccess) {
                return BadRequest(shiftResult);
            }

            // This is a stub holding only the key and the new values; no row is read.
            var order = new Order
            {
                Id = orderId,
                Closed = DateTime.Now,
                WorkerCloseId = workerId,
                OrderStatus = OrderStatus.Completed,
                WorkerShiftId = shiftResult.Value.Id
            };

            // Attach tracks the stub as unchanged, and marking just these four properties limits
            // the UPDATE to those columns, so the stub's other default values are never written.
            // Unlike cancel, the version is not bumped and no outbox row is added.
            _dbContext.Orders.Attach(order);
            _dbContext.Entry(order).Property(x => x.Closed).IsModified = true;
            _dbContext.Entry(order).Property(x => x.WorkerCloseId).IsModified = true;
            _dbContext.Entry(order).Property(x => x.OrderStatus).IsModified = true;
            _dbContext.Entry(order).Property(x => x.WorkerShiftId).IsModified = true;
            await _dbContext.SaveChangesAsync();

            return Ok(Result.Success);
        }

        [HttpPut("{orderId}/cancel")]
        public async Task<IActionResult> CancelCallCenterOrder(int orderId)
        {
            var workerId = GetWorkerIdFromRequestHeader();
            // The entity is tracked, so the field changes below are written by the
            // SaveChangesAsync further down.
            var order = await _dbContext.Orders.FirstOrDefaultAsync(x => x.Id == orderId);

            if (order == null)
            {
                return BadRequest(Result.CreateFail(Constants.EntityNotFound));
            }

            var shiftResult = await _shiftService.GetAppropriateShift(workerId);
            if (!shiftResult.IsSuccess) {
                return BadRequest(shiftResult);
            }

            // The incremented version goes to the remote call and to the outbox row, so both refer
            // to the same change.
            ++order.LastAppliedVersion;
            order.IsCanceled = true;
            order.Closed = DateTime.Now;
            order.WorkerCloseId = workerId;
            order.OrderStatus = OrderStatus.Cancelled;
            order.WorkerShiftId = shiftResult.Value.Id;

            // The remote side identifies the cancelling worker by the worker's ArticulId, not by
            // the local id.
            var worker = await _dbContext.Workers.FirstOrDefaultAsync(x => x.Id == workerId);

            try
            {
                // The remote order is addressed by the order's ArticulId, both in the route
                // argument and in the body.
                var canceledOrderResult = await _synchronizationApiClient.CancelCallCenterOrder(order.ArticulId,
                    new CancelCallCenterOrder
                    {
                        CanceledWorkerId = worker.ArticulId,
                        OrderId = order.ArticulId,
                        Version = order.LastAppliedVersion
                    });

                // Returning here skips SaveChangesAsync, so neither the version bump nor the
                // closing fields are written by this request.
                if (!canceledOrderResult.Success)
                {
                    return BadRequest(Result.CreateFail(Constants.ExternalServerError, canceledOrderResult.Error));
                }

                // GetActiveCallCenterOrders reads this row to show the order's latest status and
                // errors.
                _dbContext.CallCenterOrdersOutbox.Add(new CallCenterOrderOutbox
                {
                    CreatedAt = DateTime.Now,
                    OrderId = order.Id,
                    Version = order.LastAppliedVersion,
                    WebEvnovikOrderId = order.ArticulId
                });

                // One save writes the order changes and the outbox row together.
                await _dbContext.SaveChangesAsync();

                return Ok(Result.Success);
            }
            catch (Exception e)
            {
                // Exceptions are logged and fall through to the generic failure below, never to
                // the success return.
                _logger.LogError(e, "Что то пошло не так");
            }

            return BadRequest(Result.CreateFail(Constants.SomethingWentWrong));
        }
    }
}
