/*
 * Serves the order endpoints for courier hand-over, paying delivered orders, kitchen item states,
 * cheque printing, worker reassignment, open-order counts and timed service on an order. Handlers
 * take the worker from the request header. Those that tie work to a shift first ask the shift
 * service for the worker's current shift and fail with its result if there is none. External
 * orders of the two online types checked below that have an online id get their new status pushed
 * to the synchronization API before anything is saved locally. Service operations go to the order
 * service, and changes other clients must see are broadcast over the SignalR hub after saving.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using TelviDor.Synchronization.Api.Contracts;
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.WebApi.Hubs;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.Controllers
{
    public partial class OrderController : BaseController
    {
        [HttpPut("{orderId}/taken-by-courier")]
        public async Task<IActionResult> OrderTakenByCourier([FromRoute] int orderId)
        {
            // The shift check runs before the order lookup, so a worker without a shift gets 400
            // even for an unknown order id.
            var workerId = GetWorkerIdFromRequestHeader();
            var workerShiftResult = await _shiftService.GetAppropriateShift(workerId);
            if (!workerShiftResult.IsSuccess)
            {
                return BadRequest(workerShiftResult);
            }

            var existed = await _dbContext.Orders.FirstOrDefaultAsync(x => x.Id == orderId);

            if (existed == null)
            {
                return NotFound();
            }

            // Only these two external types with an OnlineOrderId are synchronized; other orders
            // go straight to the local update.
            if (existed.ExternalOrder == ExternalOrderType.Website ||
                existed.ExternalOrder == ExternalOrderType.Telvidor)
            {
                if (existed.OnlineOrderId != null)
                {
                    // The new status is sent as its enum name in text, here OnTheWay.
                    var result = await _synchronizationApiClient.StatupUpdated(existed.OnlineOrderId.Value,
                        new OrderStatusTransitionDto
                        {
                            Status = OrderStatus.OnTheWay.ToString()
                        });
                    // The remote status is set first, so when it fails the order is left unchanged
                    // locally and 400 is returned.
                    if (!result.Success)
                    {
                        return BadRequest(Result.Fail);
                    }

                    existed.Complete(null);
                }
            }

            // Setting WorkerShiftId here marks the order for PayDeliverOrder, which accepts an
            // order that has a shift only while it is OnTheWay.
            existed.WorkerCloseId = workerId;
            existed.WorkerShiftId = workerShiftResult.Value.Id;
            existed.OrderStatus = OrderStatus.OnTheWay;

            await _dbContext.SaveChangesAsync();

            // Logged only after a successful save.
            _logger.LogInformation("Заказ был отдан курьеру OrderId={OrderId} сотрудником {WorkerId}", existed.Id, workerId);

            return Ok(Result.Success);
        }

        [HttpPut("pay-deliver-order")]
        public async Task<IActionResult> PayDeliverOrder([FromBody] CompleteOrderRequest completeOrder)
        {
            var workerId = GetWorkerIdFromRequestHeader();
            // The order is read before the shift check, but a missing shift is still reported
            // before a missing order.
            var order = await _dbContext.Orders.FirstOrDefaultAsync(x => x.Id == completeOrder.Id);
            var workerShiftResult = await _shiftService.GetAppropriateShift(workerId);

            if (!workerShiftResult.IsSuccess)
            {
                return BadRequest(workerShiftResult);
            }

            if (order == null)
            {
                return NotFound();
            }

            // A shift on the order means it was already closed or canceled there; taken-by-courier
            // also sets the shift, so an order on the way can still be paid.
            if (order.WorkerShiftId.HasValue && order.OrderStatus != OrderStatus.OnTheWay)
            {
                return BadRequest(Result.Fail);
            }

            if (order.ExternalOrder == ExternalOrderType.Website ||
                order.ExternalOrder == ExternalOrderType.Telvidor)
            {
                if (order.OnlineOrderId != null)
                {
                    // The online side is told Completed, while the local status becomes Closed.
                    var result = await _synchronizationApiClient.StatupUpdated(order.OnlineOrderId.Value,
                        new OrderStatusTransitionDto
                        {
                            Status = OrderStatus.Completed.ToString()
                        });
                    if (!result.Success)
                    {
                        return BadRequest(Result.Fail);
                    }
                }
            }

            order.OrderStatus = OrderStatus.Closed;
            order.WorkerCloseId = workerId;
            order.WorkerShiftId = workerShiftResult.Value.Id;
            // Closed uses DateTime.MinValue to mean not closed. An existing close time is kept;
            // otherwise the local current time is stamped.
            if (order.Closed == DateTime.MinValue)
            {
                order.Closed = DateTime.Now;
            }

            await _dbContext.SaveChangesAsync();

            _logger.LogInformation("Deliver order payed {OrderId} by workerid {WorkerId}", order.Id, workerId);
            return Ok(Result.Success);
        }

        [HttpPut("change-orderitem-state")]
        public async Task<IActionResult> ChangeOrderItemsStatus(ChangeOrderItemsState state)
        {
            // Contains over the id list becomes an SQL IN, which loads all requested items in one
            // query; ids with no row are skipped below.
            var idList = state.OrderItemsListId.Select(t => t);
            var items = _dbContext.OrderItems.Where(f => idList.Contains(f.Id));

            // Keyed by Id, so each requested id is looked up in memory.
            var itemList = await items.ToDictionaryAsync(t => t.Id);
            foreach (var id in state.OrderItemsListId)
            {
                if (itemList.ContainsKey(id))
                {
                    var item = itemList[id];
                    item.OrderItemState = state.State;
                    // Entering Cooking restamps StartedCookingAt every time. Entering Ready stamps
                    // CompletedDateAt and, if cooking never started, uses the same time as the
                    // start, which makes the cooking duration zero. Other states change only the
                    // state.
                    if (item.OrderItemState == OrderItemState.Cooking)
                    {
                        item.StartedCookingAt = DateTime.Now;
                    }
                    else if (item.OrderItemState == OrderItemState.Ready)
                    {
                        item.CompletedDateAt = DateTime.Now;
                        if (!item.StartedCookingAt.HasValue)
                        {
                            item.StartedCookingAt = item.CompletedDateAt;
                        }
                    }
                }
            }

            await _dbContext.SaveChangesAsync();
            return Ok();
        }

        [HttpPut("printed/{id}")]
        public async Task<IActionResult> OrderPrinted(int id)
        {
            // FindAsync returns an order the context already tracks without running a query.
            var order = await _dbContext.Orders.FindAsync(id);
            if (order == null)
            {
                return NotFound();
            }

            order.ChequePrinted = true;

            var service =
                await _dbContext.OrderServiceItems.FirstOrDefaultAsync(t => t.OrderId == id);

            var serviceStoped = false;
            // The service is stopped only when the order has service items, and serviceStoped
            // records whether the stop succeeded so that ServiceStopped is broadcast only then. A
            // failed stop does not keep the cheque from being marked printed.
            if (await _dbContext.OrderServiceItems.AnyAsync(t => t.OrderId == id))
            {
                var stopResult =
                    await _orderServiceService.StopService(id, DateTime.Now, null);

                serviceStoped = stopResult.IsSuccess;
            }

            // Saving happens before the broadcasts, so they follow the committed change.
            await _dbContext.SaveChangesAsync();

            await _hubContext.Clients.All.SendAsync("OrderChequePrinted", new OrderPrinted {Id = id});

            if (serviceStoped)
            {
                // An order without a table is reported with table id 0.
                await _hubContext.Clients.All.SendAsync("ServiceStopped",
                                                        new ServiceStopped(order.TableModelId ?? 0, order.Id));
            }

            return Ok();
        }


        [HttpPut("change-order-workers")]
        public async Task<IActionResult> ChangeCreatedOrderWorkerId(OrderIdAndWorkerCreatedAndClosedId orderIdAndWorkerId)
        {
            var orderToUpdate = await _dbContext.Orders.FirstOrDefaultAsync(f => f.Id == orderIdAndWorkerId.OrderId);

            if (orderToUpdate == null)
            {
                return NotFound();
            }

            orderToUpdate.WorkerCreateId = orderIdAndWorkerId.WorkerCreatedId;
            orderToUpdate.WorkerCloseId = orderIdAndWorkerId.WorkerClosedId;
            // Marking both properties as modified puts them in the UPDATE even when the new ids
            // equal the stored ones.
            _dbContext.Entry(orderToUpdate).Property(x => x.WorkerCreateId).IsModified = true;

            _dbContext.Entry(orderToUpdate).Property(x => x.WorkerCloseId).IsModified = true;

            await _dbContext.SaveChangesAsync();

            return Ok();
        }

        [HttpGet("opened-orders-count")]
        public async Task<IActionResult> CurrentOpenedOrdersCount()
        {
            var activeShiftResult = await _shiftService.GetAppropriateShift(GetWorkerIdFromRequestHeader());
            if (activeShiftResult.IsSuccess)
            {
                // The shift only gates access. The count covers all open orders, those whose
                // Closed is still DateTime.MinValue, whether or not they belong to this shift.
                // Orders on a deleted table are left out, and orders with no table are counted.
                var count = await _dbContext
                                  .Orders
                                  .Where(x => x.Closed == DateTime.MinValue)
                                  .Where(x => !x.TableModelId.HasValue || !x.TableModel.IsDeleted)
                                  .CountAsync();
                return Ok(Result<int>.CreateSuccess(count));
            }

            return BadRequest(activeShiftResult);
        }

        [HttpGet("table/{tableId}/active-child")]
        public async Task<Result<int>> GetTableChildActiveOrdersCount(int tableId)
        {
            // Counts open orders of OrderType.Common on the table; other order types at the same
            // table are not counted.
            var count = await _dbContext.Orders.Where(t => t.TableModelId == tableId
                                                           && t.Closed == DateTime.MinValue &&
                                                           t.OrderType == OrderType.Common)
                                .CountAsync();
            return Result<int>.CreateSuccess(count);
        }

        [HttpPut("{orderId}/service/start")]
        public async Task<IActionResult> StartOrderService(int orderId)
        {
            var result = await _orderServiceService.StartService(orderId);

            // Service failures come back as 400 with the service Result, and success returns 200
            // with it. The service endpoints below follow the same pattern.
            if (!result.IsSuccess)
            {
                return BadRequest(result);
            }

            return Ok(result);
        }

        [HttpPut("{orderId}/service/stop")]
        public async Task<IActionResult> StopOrderService(int orderId)
        {
            // Stopping passes the current local time and the header worker, while the cheque-print
            // path stops with a null worker.
            var result = await _orderServiceService.StopService(orderId, DateTime.Now, GetWorkerIdFromRequestHeader());

            if (!result.IsSuccess)
            {
                return BadRequest(result);
            }

            return Ok(result);
        }

        [HttpPut("{orderId}/service/time-limit")]
        public async Task<IActionResult> StopOrderService(int orderId, TimeLimitRequest timeLimitRequest)
        {
            var result = await _orderServiceService.UpdateTimeLimit(timeLimitRequest);

            if (!result.IsSuccess)
            {
                return BadRequest(result);
            }

            return Ok(result);
        }

        [HttpPut("{orderId}/service/intervals")]
        public async Task<IActionResult> UpdateIntervals(int orderId, IntervalUpdatingRequest intervalUpdatingRequest)
        {
            // Whatever the client sent in WorkerId is replaced by the header value.
            intervalUpdatingRequest.WorkerId = GetWorkerIdFromRequestHeader();

            var result = await _orderServiceService.UpdateIntervals(intervalUpdatingRequest);

            if (!result.IsSuccess)
            {
                return BadRequest(result);
            }

            return Ok(result);
        }


        [HttpPut("{orderId}/service/modification/add")]
        public async Task<IActionResult> AddServiceItemModification(int orderId, AddModificationRequest addModificationRequest)
        {
            addModificationRequest.WorkerId = GetWorkerIdFromRequestHeader();

            var result = await _orderServiceService.AddModification(addModificationRequest);

            if (!result.IsSuccess)
            {
                return BadRequest(result);
            }

            return Ok(result);
        }

        [HttpPut("{orderId}/service/add")]
        public async Task<IActionResult> AddAndStartService(int orderId, StartServiceRequest startServiceRequest)
        {
            // CreateAndStartService gets the header worker the same way before it creates and
            // starts a service.
            startServiceRequest.WorkerId = GetWorkerIdFromRequestHeader();

            var result = await _orderServiceService.CreateAndStartService(startServiceRequest);

            if (!result.IsSuccess)
            {
                return BadRequest(result);
            }

            return Ok(result);
        }

        [HttpPut("{orderId}/service/cancel")]
        public async Task<IActionResult> CancelService(int orderId)
        {
            var result = await _orderServiceService.CancelService(orderId, GetWorkerIdFromRequestHeader());

            if (!result.IsSuccess)
            {
                return BadRequest(result);
            }

            // The hub message carries result.Value and is sent only after a successful cancel.
            await _hubContext.Clients.All.SendAsync("ServiceCanceled", result.Value);

            return Ok(result);
        }

        [HttpPut("{orderId}/service/restore")]
        public async Task<IActionResult> RestoreService(int orderId)
        {
            var result = await _orderServiceService.RestoreService(orderId, GetWorkerIdFromRequestHeader());

            if (!result.IsSuccess)
            {
                return BadRequest(result);
            }

            // As with cancel, the broadcast goes out only on success and carries the restored
            // data.
            await _hubContext.Clients.All.SendAsync("ServiceRestored", result.Value);

            return Ok(result);
        }

        [HttpPut("{orderId}/change-payment")]
        public async Task<IActionResult> ChangeOrderPayment(int orderId, ChangeOrderPaymentDto changeOrderPaymentDto)
        {
            // The route order id, the header worker and the body go to the service together.
            var result = await _orderServiceService.ChangeOrderPayment(
                orderId,
                GetWorkerIdFromRequestHeader(),
                changeOrderPaymentDto);

            if (!result.IsSuccess)
            {
                return BadRequest(result);
            }

            return Ok(result);
        }

        private async Task SendOrderStatusChangedRequestToTv(OrderReadyStatusRequest readyStatusRequest)
        {
            // Sends the ready-status request to every connected hub client under the
            // TakeAwayStatus event.
            await _hubContext.Clients.All
                             .SendAsync("TakeAwayStatus", readyStatusRequest);
        }

        /// <summary>
        /// Applies the ApplicationSetting sort. DateOfCreation sorts by Created and any other
        /// SortBy by OrderNumber; OrderBy.Ascending gives ascending order and anything else
        /// descending. For example, SortBy OrderNumber with descending gives orders 12, 11, 10.
        /// </summary>
        private IQueryable<T> OrderAndSort<T>(IQueryable<T> orders, ApplicationSetting setting)
            where T : OrderBaseDTO
        {
            if (setting.SortBy == SortByOrder.DateOfCreation)
            {
                if (setting.OrderBy == OrderBy.Ascending)
                {
                    orders = orders.OrderBy(x => x.Created);
                }
                else
                {
                    orders = orders.OrderByDescending(x => x.Created);
                }
            }
            else
            {
                if (setting.OrderBy == OrderBy.Ascending)
                {
                    orders = orders.OrderBy(x => x.OrderNumber);
                }
                else
                {
                    orders = orders.OrderByDescending(x => x.OrderNumber);
                }
            }

            return orders;
        }
    }
}
