/*
 * Moves part or all of one product's quantity from one order to another, and changes an order's
 * discount or service percent and recomputes its totals. The move walks the source order's items
 * for that product, either reassigning whole items or splitting off clones, optionally steered by
 * a pool of labels. It saves once, then records in _removedOrderItemKDSReferenceStore which target
 * item now stands for each source item id. SetDiscount and SetServicePercentage write their
 * fields, clear ChequePrinted, bump LastAppliedVersion and save, then call RecalculateOrder, which
 * reloads the order with its items and saves fresh totals.
 */
using Telvidor.Application.Common;
using Telvidor.Application.Common.Services;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using TelviDor.Domain;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Enums;
using TelviDor.Shared.Responses;
using Telvidor.Data.Schedule;
using Mapster;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Telvidor.Application.Services
{
    public partial class OrderOperationService : IOrderOperationService
    {
        /// <summary>
        /// Returns the items now on dto.ToOrderId: reassigned originals and newly added clones.
        /// Only items of dto.ProductId on originalOrderId are considered.
        /// </summary>
        private async Task<IEnumerable<OrderItem>> HandleMovingPartOrderItemsToAnotherTable(TransferOrderItemsToAnotherTableDto dto, int originalOrderId, int workerId)
        {
            int toOrderId = dto.ToOrderId;

            var orderItems = await _dbContext.OrderItems
                .Where(oi => oi.OrderId == originalOrderId
                          && oi.ProductId == dto.ProductId)
                .ToListAsync();

            // No matching items or a non-positive quantity yields an empty result, with nothing
            // changed or saved.
            if (orderItems.Count == 0 || dto.QuantityToMove <= 0)
            {
                return Enumerable.Empty<OrderItem>();
            }

            var totalOriginalCount = orderItems.Sum(t => t.Count);
            // Asking for more than the items hold throws before any entity is touched, so a failed
            // request leaves the order as it was.
            if (totalOriginalCount < dto.QuantityToMove)
            {
                throw new ArgumentException($"OrderItems qty is less than requsted qty  {totalOriginalCount} < {dto.QuantityToMove}");
            }

            // Taken once so every item moved in this call carries the same MovedFromOrderAt.
            var now = DateTime.Now;

            var labelsPool = NormalizeLabelPool(dto.Labels);
            var hasRealLabelsInSource = orderItems.Any(HasRealLabels);
            // Labels steer the move only when the source items have real labels and the caller
            // sent some; otherwise quantities move by count alone and dto.Labels is ignored.
            var useLabels = hasRealLabelsInSource && labelsPool.Count > 0;

            var movedOrderItems = new List<OrderItem>();
            var removedToNewCreatedRef = new Dictionary<int, OrderItem>();
            var idMapFullMove = new Dictionary<int, int>();

            decimal remaining = dto.QuantityToMove;

            // Highest GroupNumber goes first. Example, moving 4 unlabelled from group 2 (count 3)
            // and group 1 (count 2): group 2 moves whole, leaving 1 to move; group 1 splits into a
            // moved clone of 1 and a remaining 1.
            foreach (var orderItem in orderItems.OrderByDescending(t => t.GroupNumber))
            {
                if (remaining <= 0) break;
                if (orderItem.Count <= 0) continue;

                if (useLabels)
                {
                    // The cast truncates, so a remaining 2.5 allows at most 2 labels from this
                    // item.
                    var take = (int)Math.Min(remaining, orderItem.Count);
                    var movedLabels = MoveLabelsUpTo(orderItem, labelsPool, take);
                    var moveQty = movedLabels.Count;

                    // Nothing from this item matched the pool, so remaining is unchanged; if the
                    // pool runs dry the loop ends with part of the quantity unmoved and no error.
                    if (moveQty == 0)
                    {
                        continue;
                    }

                    // Fewer labels than units means a split: a clone carries the moved units and
                    // the source keeps the rest. Otherwise the whole item is reassigned.
                    if (orderItem.Count > moveQty)
                    {
                        // The clone copies the source, then has its id cleared and its target
                        // order, count, move data, labels and total overwritten.
                        var movedItem = CloneOrderItemForMove(orderItem, workerId);
                        movedItem.Id = 0;
                        movedItem.OrderId = toOrderId;
                        movedItem.Count = moveQty;
                        movedItem.MovedFromOrderAt = now;
                        movedItem.FromOrderId = originalOrderId;
                        movedItem.Labels = movedLabels.ToArray();
                        movedItem.Total = moveQty * movedItem.Price;

                        // The source keeps the leftover units, and its Total is rebuilt as price ×
                        // count.
                        orderItem.Count -= (decimal)moveQty;
                        orderItem.Total = orderItem.Count * orderItem.Price;

                        _dbContext.OrderItems.Add(movedItem);
                        // Recomputes the worker percent for the new item, always treating it as
                        // dine-in.
                        await _dbContext.HandleOrderItemWorkerPercent(movedItem, OrderType.DineIn);

                        if (orderItem.Count <= decimal.Zero)
                        {
                            _dbContext.OrderItems.Remove(orderItem);
                            removedToNewCreatedRef[orderItem.Id] = movedItem;
                        }

                        movedOrderItems.Add(movedItem);
                        remaining -= moveQty;
                    }
                    else
                    {
                        // A whole move keeps the row and its Id, changing only its order, move
                        // data, worker and labels.
                        orderItem.OrderId = toOrderId;
                        orderItem.MovedFromOrderAt = now;
                        orderItem.FromOrderId = originalOrderId;
                        orderItem.WorkerId = workerId;
                        orderItem.Labels = movedLabels.ToArray();

                        await _dbContext.HandleOrderItemWorkerPercent(orderItem, OrderType.DineIn);

                        // A whole move maps the id to itself, so the store still resolves it after
                        // the move.
                        idMapFullMove[orderItem.Id] = orderItem.Id;

                        movedOrderItems.Add(orderItem);
                        remaining -= moveQty;
                    }
                }
                else
                {
                    // Decimal arithmetic here, so fractional counts split exactly rather than
                    // being truncated as on the label path.
                    var take = Math.Min(remaining, orderItem.Count);

                    if (orderItem.Count > take)
                    {
                        var movedItem = CloneOrderItemForMove(orderItem, workerId);
                        movedItem.Id = 0;
                        movedItem.OrderId = toOrderId;
                        movedItem.Count = take;
                        movedItem.MovedFromOrderAt = now;
                        movedItem.FromOrderId = originalOrderId;
                        movedItem.Total = movedItem.Price * movedItem.Count;
                        // Unlabelled moves give the clone an empty label array.
                        movedItem.Labels = Array.Empty<string>();

                        orderItem.Count -= take;
                        orderItem.Total = orderItem.Price * orderItem.Count;

                        _dbContext.OrderItems.Add(movedItem);
                        await _dbContext.HandleOrderItemWorkerPercent(movedItem, OrderType.DineIn);

                        if (orderItem.Count <= decimal.Zero)
                        {
                            _dbContext.OrderItems.Remove(orderItem);
                            removedToNewCreatedRef[orderItem.Id] = movedItem;
                        }

                        movedOrderItems.Add(movedItem);
                        remaining -= take;
                    }
                    else
                    {
                        var qty = orderItem.Count;

                        orderItem.OrderId = toOrderId;
                        orderItem.MovedFromOrderAt = now;
                        orderItem.FromOrderId = originalOrderId;
                        orderItem.WorkerId = workerId;

                        await _dbContext.HandleOrderItemWorkerPercent(orderItem, OrderType.DineIn);

                        idMapFullMove[orderItem.Id] = orderItem.Id;

                        movedOrderItems.Add(orderItem);
                        remaining -= qty;
                    }
                }
            }

            // One save for all changes. EF Core fills in the database ids of the added clones
            // here, so the store updates below must follow it.
            await _dbContext.SaveChangesAsync();

            foreach (var kv in removedToNewCreatedRef)
            {
                // Points a source item id at the id of the clone that replaced it.
                _removedOrderItemKDSReferenceStore.RefDict[kv.Key] = kv.Value.Id;
            }

            foreach (var kv in idMapFullMove)
            {
                _removedOrderItemKDSReferenceStore.RefDict[kv.Key] = kv.Value;
            }

            return movedOrderItems;
        }

        /// <summary>
        /// Copies the order, product, pricing, grouping, comment and guest fields, stamps Created
        /// with the current time, and credits workerId. Labels, FromOrderId and MovedFromOrderAt
        /// are left for the caller, and Total reflects the source count until the caller overwrites
        /// it.
        /// </summary>
        private OrderItem CloneOrderItemForMove(OrderItem src, int workerId)
        {
            var item = new OrderItem()
            {
                OrderId = src.OrderId,
                ProductId = src.ProductId,
                Count = src.Count,
                IsTakeAway = src.IsTakeAway,
                UseInServicePercentage = src.UseInServicePercentage,
                Price = src.Price,
                Total = src.Count * src.Price,
                Created = DateTime.Now,
                GroupNumber = src.GroupNumber,
                Comment = src.Comment,
                GuestIdentity = src.GuestIdentity,
                WorkerId = workerId
            };

            return item;
        }

        /// <summary>
        /// Recomputes Total, ItemTotal and TotalDiscount from the order's current items, then
        /// saves. SetServicePercentage and SetDiscount call it only after finding the order.
        /// </summary>
        private async Task RecalculateOrder(int orderId)
        {
            var order = await _dbContext.Orders.Include(t => t.OrderItems).Include(t => t.ServiceItem)
                                               .FirstOrDefaultAsync(t => t.Id == orderId);

            var totals = order.CalculateTotals();
            // The service percent counts toward the total only when the order has service and its
            // service item is marked to use it.
            var useServicePercent = order.HasService && await _dbContext.DoOrderServiceItemUseServicePercent(order.Id);
            // Folds the service percent and service cost into the total computed by
            // CalculateTotals.
            order.Total = totals.Total.CalculateTotalIfServiceItemExist(order.ServicePercentage, totals.ServiceCost, useServicePercent);

            order.ItemTotal = totals.ItemTotal;
            order.TotalDiscount = totals.TotalDiscount;

            await _dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Changes the order's service percent and recomputes its totals; a printed pre-cheque no
        /// longer matches, so its flag is cleared as SetDiscount does.
        /// </summary>
        public async Task<Result> SetServicePercentage(SetServicePercentageDto setServicePercentageDto, int orderId)
        {
            var order = await _dbContext.Orders.FirstOrDefaultAsync(t => t.Id == orderId);
            if (order == null)
            {
                return Result.CreateFail(Constants.EntityNotFound);
            }

            order.ServicePercentage = setServicePercentageDto.ServicePercentage;
            // Changing the percent changes the totals, so any printed pre-cheque is invalidated.
            order.ChequePrinted = false;
            order.LastAppliedVersion++;
            await _dbContext.SaveChangesAsync();
            // Runs after the save so the reload sees the new percentage.
            await RecalculateOrder(orderId);
            return Result.Success;
        }

        public async Task<Result> SetDiscount(SetDiscountDto setDiscountDto, int orderId, int workerId)
        {
            // Loads only Id and Permissions, which is all HasPermission needs here.
            var workerResult = await _dbContext.Workers.Select(t => new Worker() { Id = t.Id, Permissions = t.Permissions })
                .FirstOrDefaultAsync(t => t.Id == workerId);

            if (workerResult == null || !workerResult.HasPermission("Order.CanSetDiscount"))
            {
                // An unknown worker fails the same way as one without the permission.
                return Result.CreateFail(Constants.WorkerDoesntHavePermission);
            }

            // False for a missing order, which then fails later with EntityNotFound.
            var preCheked = await _dbContext.Orders.AnyAsync(t => t.Id == orderId && t.ChequePrinted);
            // The lock applies if any settings row enables it.
            var isLockOrderAfterPrechequePrinted = await _dbContext.ApplicationSetting.AnyAsync(t => t.LockOrderAfterChequePrinted);
            // A printed pre-cheque blocks the change only while the lock setting is on, and a
            // worker with the locked-order permission bypasses it.
            if ((preCheked && isLockOrderAfterPrechequePrinted) && (!workerResult.HasPermission("Order.CanModifyOrderBeignOrderLocked")))
            {
                return Result.CreateFail(Constants.UnableChangedOrder_PreCheked);
            }

            var order = await _dbContext.Orders.Where(f => f.Id == orderId)
                .Include(f => f.DeliveryDetail)
                .FirstOrDefaultAsync();

            if (order == null)
            {
                return Result<Order>.CreateFail(Constants.EntityNotFound);
            }

            // Orders with delivery details accept a discount only once delivery is in a cancelled
            // stage.
            if (order.DeliveryDetail != null && !order.DeliveryDetail.IsCanceledStage())
            {
                return Result.CreateFail(148);
            }

            // Validates the new discount against the order's current totals as a dine-in update
            // with no item changes.
            var validateResult = await _orderValidator.Validate(new UpdateOrderDto()
            {
                OrderId = orderId,
                WorkerId = workerId,
                ItemTotal = order.ItemTotal,
                Total = order.Total,
                ServicePercentage = order.ServicePercentage,
                OrderType = OrderType.DineIn,
                TableModelId = order.TableModelId,
                DiscountAmount = setDiscountDto.DiscountAmount,
                DiscountPercent = setDiscountDto.DiscountPercent,
                DeliverPrice = order.DeliverPrice,
                Change = order.Change,
                OrderItems = new List<OrderitemDto>()
            });

            if (!validateResult.IsSuccess)
            {
                return Result<Order>.CreateFail(validateResult.ErrorCode, validateResult.Message);
            }

            order.DiscountAmount = setDiscountDto.DiscountAmount;
            order.DiscountPercent = setDiscountDto.DiscountPercent;
            // The discount changes the totals, so a printed pre-cheque no longer matches and its
            // flag is cleared.
            order.ChequePrinted = false;
            order.LastAppliedVersion++;

            await _dbContext.SaveChangesAsync();

            // Totals are rebuilt only after the new discount is saved, so RecalculateOrder sees
            // it.
            await RecalculateOrder(orderId);

            return Result.Success;
        }
    }
}
