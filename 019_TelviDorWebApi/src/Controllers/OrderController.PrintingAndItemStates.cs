/*
 * Handles cheque printing, kitchen item state changes and a few order state transitions over HTTP.
 * Print requests check the printer name from the request and the worker's print permission. They
 * then push a command over the SignalR hub, either to all clients by printer name or to the group
 * named by a terminal token. Some paths also persist ChequePrinted and broadcast
 * OrderChequePrinted so clients can refresh. The item endpoints load the requested rows into a
 * dictionary keyed by id, change their state, log ids that were not found and save once. Delivery
 * reset and pickup completion first update the external side, through the call-centre handler or
 * the synchronization API, and change the local order only when that call succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using Telvidor.Application.Services;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using TelviDor.Synchronization.Api.Contracts;
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.WebApi.Extenstions;
using TelviDor.WebApi.Hubs;
using TelviDor.WebApi.Services.CallCenter;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.Controllers
{
    public partial class OrderController : BaseController
    {
        /// <summary>
        /// Prints to the named printer and marks the cheque printed. The checks run in this order:
        /// printer name, then worker existence, then an Order.CanPrint row in WorkerPermissions;
        /// each failure returns 400 with a plain message.
        /// </summary>
        [HttpGet("print/{orderId}")]
        public async Task<IActionResult> PrintOrder(int orderId)
        {
            var workerId = GetWorkerIdFromRequestHeader();

            var printerName = Request.GetPrinterName();

            if (string.IsNullOrWhiteSpace(printerName))
            {
                return BadRequest("Printer name is empty");
            }

            var worker = await _dbContext.Workers.AsNoTracking().FirstOrDefaultAsync(w => w.Id == workerId);

            if (worker == null)
            {
                return BadRequest("worker not found");
            }

            var hasPermission = await _dbContext.WorkerPermissions.AnyAsync(t => t.WorkerId == worker.Id
                                                                                 && t.Name == "Order.CanPrint");

            if (!hasPermission)
            {
                return BadRequest("worker can not print order");
            }

            var order = await _dbContext.Orders
                .FirstOrDefaultAsync(x => x.Id == orderId);

            // The print command is broadcast before the flag is saved, and OrderChequePrinted is
            // broadcast only after the save has completed.
            await _hubContext.Clients.All.SendAsync("PrintOrderByName", new PrintOrderCommand
            {
                OrderId = orderId,
                PrinterName = printerName
            });

            order.ChequePrinted = true;
            // Marking the property explicitly makes ChequePrinted part of the update written by
            // the save.
            _dbContext.Entry(order).Property(x => x.ChequePrinted).IsModified = true;
            await _dbContext.SaveChangesAsync();

            await _hubContext.Clients.All.SendAsync("OrderChequePrinted", new OrderPrinted
            {
                Id = orderId
            });

            return Ok();
        }


        /// <summary>
        /// In this mobile path the worker needs Order.CanPrint and must either own the order
        /// according to MyOrder or hold one of the two broader permissions. Unlike PrintOrder it
        /// saves nothing: it only broadcasts the print command and OrderChequePrinted with the
        /// order's table id, which is 0 for an order without a table.
        /// </summary>
        [HttpPut("{orderId}/print-mobile")]
        public async Task<IActionResult> PrintFromMobileOrder([FromRoute] int orderId)
        {
            var workerId = GetWorkerIdFromRequestHeader();

            var printerName = Request.GetPrinterName();

            if (string.IsNullOrWhiteSpace(printerName))
            {
                return BadRequest(Result.CreateFail(Constants.UnablePrintOrderFromMobile_PrinterNameIsEmpty,
                    "Printer name is empty"));
            }

            var order = await _dbContext.Orders
                .FirstOrDefaultAsync(x => x.Id == orderId);

            // Only Id and Permissions are loaded into the Worker used for the checks below.
            var worker = await _dbContext.Workers
                .Select(t => new Worker
                {
                    Id = t.Id,
                    Permissions = t.Permissions
                })
                .FirstOrDefaultAsync(t => t.Id == workerId);

            if (worker is not {} || !worker.HasPermission("Order.CanPrint"))
            {
                return BadRequest(Result<CompleteOrderResponse>.CreateFail(
                    Constants.WorkerDoesntHavePermission));
            }

            if (!order.MyOrder(worker.Id) && !worker.HasPermission("Order.CanEditOrderOpenedNotMyself") &&
                !worker.HasPermission("Order.CanPrintOrCancelOrCompleteSomeoneOrder"))
            {
                return BadRequest(Result<CompleteOrderResponse>.CreateFail(
                    Constants.WorkerDoesntHavePermission));
            }

            await _hubContext.Clients.All.SendAsync("PrintOrderByName", new PrintOrderCommand()
            {
                OrderId = orderId,
                PrinterName = printerName
            });

            await _hubContext.Clients.All.SendAsync("OrderChequePrinted",
                new OrderPrinted(orderId, order.TableModelId.GetValueOrDefault()));

            return Ok(Result.Success);
        }

        /// <summary>
        /// Marks the cheque printed without a permission check or a print command, then broadcasts
        /// OrderChequePrinted with the table id, or 0 when the order has no table.
        /// </summary>
        [HttpPut("{orderId}/printed")]
        public async Task<IActionResult> MakeOrderPrinted([FromRoute] int orderId)
        {
            var order = await _dbContext.Orders
                .FirstOrDefaultAsync(x => x.Id == orderId);

            order.ChequePrinted = true;
            _dbContext.Entry(order).Property(x => x.ChequePrinted).IsModified = true;
            await _dbContext.SaveChangesAsync();


            await _hubContext.Clients.All.SendAsync("OrderChequePrinted",
                new OrderPrinted(orderId, order.TableModelId.GetValueOrDefault()));

            return Ok(Result.Success);
        }

        /// <summary>
        /// Sends PrintOrder only to the SignalR group named by the target terminal's Token, so the
        /// terminal given in the body prints rather than the caller; ChequePrinted is not changed
        /// here. An unknown terminal id returns EntityNotFound before the worker is checked.
        /// </summary>
        [HttpPut("{orderId}/print-by-terminal")]
        public async Task<IActionResult> PrintByTerminalId([FromRoute] int orderId,
            PrintFromAnotherTerminalDto printFromAnotherTerminalDto)
        {

            var workerId = GetWorkerIdFromRequestHeader();

            var terminal = await _dbContext.Terminals.FirstOrDefaultAsync(t => t.Id == printFromAnotherTerminalDto.TerminalId);

            if (terminal == null)
            {
                return BadRequest(Result.CreateFail(Constants.EntityNotFound, $"Terminal with id {printFromAnotherTerminalDto.TerminalId} not found"));
            }

            var worker = await _dbContext.Workers
                .Include(t => t.Permissions)
                .AsNoTracking().FirstOrDefaultAsync(w => w.Id == workerId);

            if (worker is not {} || !worker.HasPermission("Order.CanPrint"))
            {
                return BadRequest(Result.CreateFail(Constants.WorkerDoesntHavePermission, "Worker Doesnt Have Permission"));
            }

            var order = await _dbContext.Orders
                .FirstOrDefaultAsync(x => x.Id == orderId);

            await _hubContext.Clients.Group(terminal.Token).SendAsync("PrintOrder", new PrintOrderCommand
            {
                OrderId = orderId,
            });

            return Ok(Result.Success);
        }

        /// <summary>
        /// Hands the reset of the order number generator for the given order type to _resetService,
        /// and reports success once that call completes.
        /// </summary>
        [HttpPut("reset-order-number/{orderType}")]
        public async Task<IActionResult> ResetOrderNumber(OrderType orderType)
        {
            await _resetService.ResetOrderNumberGeneratorByOrderType(orderType);
            return Ok(Result.Success);
        }

        /// <summary>
        /// Marks kitchen items completed. Ids that are keys of _refStore.RefDict pull in their
        /// linked item ids as well: for ids [5] and an entry 5 → 9, items 5 and 9 are both
        /// completed.
        /// </summary>
        [HttpPut("order-item-ready")]
        public async Task<IActionResult> MakeOrderItemsAsReady(IEnumerable<int> idList)
        {
            var refIds = _refStore.RefDict.Where(t => idList.Contains(t.Key));

            idList = idList.Concat(refIds.Select(t => t.Value)).ToList();

            var data = await _dbContext.OrderItems
                .Where(f => idList.Contains(f.Id))
                .ToDictionaryAsync(t => t.Id);

            foreach (var id in idList)
            {
                if (!data.ContainsKey(id))
                {
                    _logger.LogWarning($"order-item-return orderItem not found  {id}");
                    continue;
                }

                var orderItem = data[id];
                // Both StartedCookingAt and CompletedDateAt get the current local time, so an item
                // completed this way records no real cooking span. A duplicate id simply revisits
                // the same item.
                orderItem.StartedCookingAt = DateTime.Now;
                orderItem.CompletedDateAt = DateTime.Now;
                orderItem.OrderItemState = OrderItemState.Completed;
            }

            await _dbContext.SaveChangesAsync();

            // Link entries are removed only after the save, so a failed save leaves them in place.
            foreach (var refId in refIds)
            {
                _refStore.RefDict.Remove(refId.Key);
            }

            return Ok(Result.Success);
        }

        /// <summary>
        /// Moves items back from completed to cooking: CompletedDateAt returns to
        /// DateTime.MinValue, the unset value, while StartedCookingAt keeps its time. RefDict links
        /// are neither followed nor removed here.
        /// </summary>
        [HttpPut("order-item-return")]
        public async Task<IActionResult> ReturnOrderItemsFromReady(IEnumerable<int> idList)
        {
            var data = await _dbContext.OrderItems
                .Where(f => idList.Contains(f.Id))
                .ToDictionaryAsync(t => t.Id);

            foreach (var id in idList)
            {
                if (!data.ContainsKey(id))
                {
                    _logger.LogWarning($"order-item-return orderItem not found  {id}");
                    continue;
                }

                var orderItem = data[id];
                orderItem.CompletedDateAt = DateTime.MinValue;
                orderItem.OrderItemState = OrderItemState.Cooking;
            }

            await _dbContext.SaveChangesAsync();

            return Ok(Result.Success);
        }

        /// <summary>
        /// Marks notifications about removed order items as read; unknown ids are logged and
        /// skipped, and the rest are saved together.
        /// </summary>
        [HttpPut("removed-items/confirm")]
        public async Task<IActionResult> MakeRemovedOrderItemsReaded([FromBody] IEnumerable<int> idList)
        {
            var data = await _dbContext.RemovedOrderItems
                .Where(f => idList.Contains(f.Id))
                .ToDictionaryAsync(t => t.Id);

            foreach (var id in idList)
            {
                if (!data.ContainsKey(id))
                {
                    _logger.LogWarning("removed-items notification readed item not found  {Id}", id);
                    continue;
                }

                var removed = data[id];
                removed.RemovedState = RemovedOrderItemState.Readed;
            }

            await _dbContext.SaveChangesAsync();

            return Ok(Result.Success);
        }

        /// <summary>
        /// Returns null for null or blank input. Otherwise it keeps only ASCII letters, digits and
        /// spaces and trims the result, so "  Ab-12 ! " becomes "Ab12".
        /// </summary>
        private static string Sanitize(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }
            return Regex.Replace(value, "[^a-zA-Z0-9 ]", "").Trim();
        }

        /// <summary>
        /// Detaches the courier from a delivery so it can be assigned again. The request is
        /// rejected when the start is more than 300 minutes old (a start at 10:00 fails after
        /// 15:00), when an end time is set, when the order is bound to a worker shift (this reuses
        /// the end-time code), or when the order is canceled. An unset DeliverStart never expires.
        /// </summary>
        [HttpPut("resest-deliver-start")]
        public async Task<IActionResult> ResetDeliverStart([FromBody] int orderId)
        {
            var order = await _dbContext.Orders.AsNoTracking().FirstOrDefaultAsync(x => x.Id == orderId);
            var now = DateTime.Now;

            if (now > order.DeliverStart.AddMinutes(300) && order.DeliverStart != DateTime.MinValue)
            {
                return BadRequest(Result.CreateFail(Constants.DeliverTimeToReattachOrderExpired));
            }

            if (order.DeliverEnd != DateTime.MinValue)
            {
                return BadRequest(Result.CreateFail(Constants.DeliverEndTimeAlreadySet));
            }

            if (order.WorkerShiftId is not null)
            {
                return BadRequest(Result.CreateFail(Constants.DeliverEndTimeAlreadySet));
            }


            if (order.IsCanceled)
            {
                return BadRequest(Result.CreateFail(Constants.OrderCanceled));
            }

            // An offline server has no call centre: the order is un-assigned locally only.
            if (_applicationStateProvider.SynchronizationType != TelviDor.Shared.Enumerations.SynchronizationType.Offline)
            {
                var assignedResult = await _callCenterOrderHandler.UnAssignOrder(new []{order.ArticulId});

                if (!assignedResult.IsSuccess)
                {
                    return BadRequest(Result.CreateFail(Constants.ExternalServerError));
                }
            }


            // The order was read with AsNoTracking, so the two changed columns are flagged
            // explicitly on its entry before saving.
            order.DeliverStart = DateTime.MinValue;
            order.CourierId = null;
            _dbContext.Entry(order).Property(x => x.DeliverStart).IsModified = true;
            _dbContext.Entry(order).Property(x => x.CourierId).IsModified = true;
            await _dbContext.SaveChangesAsync();
            return Ok(Result.Success);
        }

        /// <summary>
        /// Completes a pickup order for the calling worker. An appropriate shift must exist, and
        /// for the two external order types checked below that carry an OnlineOrderId, the
        /// synchronization API must first accept a Completed status. On success the order is
        /// completed by the worker, tied to the shift and saved.
        /// </summary>
        [HttpPut("{orderId}/taken-by-customer")]
        public async Task<IActionResult> OrderTakenByCustomer([FromRoute] int orderId)
        {
            var workerId = GetWorkerIdFromRequestHeader();

            var existed = await _dbContext.Orders.FirstOrDefaultAsync(x => x.Id == orderId);

            var workerShiftResult = await _shiftService.GetAppropriateShift(workerId);

            if (!workerShiftResult.IsSuccess)
            {
                return BadRequest(workerShiftResult);
            }

            if (existed.ExternalOrder == ExternalOrderType.UaposOrder
                || existed.ExternalOrder == ExternalOrderType.Korone)
            {
                if (existed.OnlineOrderId != null)
                {
                    var statusResult = await _synchronizationApiClient.StatupUpdated(existed.OnlineOrderId.Value,
                        new OrderStatusTransitionDto() { Status = "Completed"});
                    
                    if (!statusResult.Success)
                    {
                        return BadRequest(Result.Fail);
                    }
                }
            }

            // Local completion happens only after the external status update, so a rejected update
            // leaves the order unchanged.
            existed.Complete(workerId);
            existed.WorkerShiftId = workerShiftResult.Value.Id;
            await _dbContext.SaveChangesAsync();
            _logger.LogInformation("Order has been taken by customer OrderId={OrderId} CustomerId={CustomerId} by worker {WorkerId}", orderId, existed.CustomerId, workerId);

            return Ok(Result.Success);
        }
    }
}
