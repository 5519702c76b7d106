/*
 * Moves a guest's order items from a source order into a target order, and checks an order before
 * it is changed. The async MoveOrderItemsToOrder loads the requested saved items of the source
 * order and the guest numbers already used in the target. The synchronous overload then renumbers
 * those items and points them at the target, and MoveNewOrderItemsToOrder creates the unsaved
 * items with the same guest map and counter. Both passes share one mutable HashSet of taken guest
 * numbers, so the saved-item pass has to run first. ValidateOrder returns the first failing check.
 */
using Telvidor.Application.Contract.Models.Common;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Mapster;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Telvidor.Application.Services
{
    public partial class OrderOperationService : IOrderOperationService
    {
        /// <summary>
        /// Returns the moved saved items first and the newly created items second, each converted
        /// to IAmOrderItem.
        /// </summary>
        private async Task<(IEnumerable<IAmOrderItem>, IEnumerable<IAmOrderItem>)> MoveOrderItemsToOrder(MoveGuestToAnotherTableRequest moveGuestToExistingOrderRequest, int targetOrderId)
        {
            // Request items with a positive id are existing rows; items with id 0 are created
            // later by MoveNewOrderItemsToOrder.
            var existingOrderItemsIdList = moveGuestToExistingOrderRequest.OrderItems.Where(f => f.OrderItemId > 0).Select(f => f.OrderItemId).ToList();
            var fromOrderId = moveGuestToExistingOrderRequest.FromTableOrderId;
            // Because the filter also requires the source order, any requested id that belongs to
            // another order is dropped without an error.
            var relatedOrderItems = await _dbContext.OrderItems.Where(oi => existingOrderItemsIdList.Contains(oi.Id) && oi.OrderId == fromOrderId).ToListAsync();
            // This set is extended by both helpers as numbers are assigned, so later assignments
            // avoid numbers taken earlier in the same move.
            var targetOrderItemsGuestNumbers = _dbContext.OrderItems.Where(t => t.OrderId == targetOrderId).Select(f => f.GuestIdentity).ToHashSet();
            var orderItemMoveResult = MoveOrderItemsToOrder(relatedOrderItems, targetOrderItemsGuestNumbers, moveGuestToExistingOrderRequest.FromTableOrderId, targetOrderId);
            var newItems = await MoveNewOrderItemsToOrder(moveGuestToExistingOrderRequest,  orderItemMoveResult.guestIdMap, targetOrderItemsGuestNumbers, targetOrderId, orderItemMoveResult.nextGuestNumber);
            var orderItems = await _dbContext.ToIAmOrderItems(relatedOrderItems, moveGuestToExistingOrderRequest.OrderItems.Where(f => f.OrderItemId > 0));
            return (orderItems, newItems);
        }

        private (Dictionary<int, int> guestIdMap, int nextGuestNumber) MoveOrderItemsToOrder(IEnumerable<OrderItem> collection, HashSet<int> targetOrderItemsGuestNumbers, int fromOrderId, int targetOrderId)
        {
            // Example: target guests {1,2} give maxGuestId 2; an empty target gives 0, and
            // nextGuestNumber is raised to 1.
            int maxGuestId = targetOrderItemsGuestNumbers.DefaultIfEmpty(0).Max(f => f);
            var nextGuestNumber = Math.Max(1, maxGuestId);
            Dictionary<int, int> guestIdMap = new Dictionary<int, int>();
            // Ascending guest order makes the renumbering repeatable for the same input.
            foreach (var relatedOrderItem in collection.OrderBy(t => t.GuestIdentity))
            {
                var guestId = relatedOrderItem.GuestIdentity;
                if (!guestIdMap.ContainsKey(guestId))
                {
                    // Example: target {1,2}, moving guests 1 and 3: guest 1 collides and becomes
                    // 3, which is then added to the set, so guest 3 collides too and becomes 4.
                    var nextId = targetOrderItemsGuestNumbers.Contains(guestId) ? ++nextGuestNumber : guestId;
                    guestIdMap[guestId] = nextId;
                }
                // Records kept numbers as well as new ones, so later source guests cannot reuse
                // them.
                if (!targetOrderItemsGuestNumbers.Contains(guestIdMap[guestId]))
                {
                    targetOrderItemsGuestNumbers.Add(guestIdMap[guestId]);
                }
                relatedOrderItem.GuestIdentity = guestIdMap[guestId];
                relatedOrderItem.OrderId = targetOrderId;
                // Items keep a link to their source order and the local time they were moved.
                relatedOrderItem.FromOrderId = fromOrderId;
                relatedOrderItem.MovedFromOrderAt = DateTime.Now;
            }
            // The map and counter are handed to the new-item pass so numbering continues without
            // clashes.
            return (guestIdMap, nextGuestNumber);
        }

        private async Task<IEnumerable<IAmOrderItem>> MoveNewOrderItemsToOrder(MoveGuestToAnotherTableRequest moveGuestToExistingOrderRequest, Dictionary<int, int> guestIdMap, HashSet<int> targetOrderItemsGuestNumbers, int targetOrderId, int nextGuestNumber)
        { 
            var orderItems = new List<OrderItem>();
            var newOrderItems = moveGuestToExistingOrderRequest.OrderItems.Where(f => f.OrderItemId == 0).ToList();
            foreach (var newItem in newOrderItems)
            {
                var guestId = newItem.GuestIdentity;
                // A new item for a guest already mapped from saved items reuses that mapping,
                // keeping the guest's items under one number.
                if (!guestIdMap.ContainsKey(guestId))
                {
                    var nextId = guestId;
                    if (targetOrderItemsGuestNumbers.Contains(guestId))
                    {
                        // Unlike the saved-item pass, this loop skips every number already taken,
                        // including numbers that collisions did not produce.
                        do { ++nextGuestNumber; } while (targetOrderItemsGuestNumbers.Contains(nextGuestNumber));
                        nextId = nextGuestNumber;
                    }
                    guestIdMap[guestId] = nextId;
                    targetOrderItemsGuestNumbers.Add(nextId);
                }
                var orderItem = new OrderItem
                {
                    Count = newItem.Count,
                    Created = DateTime.Now,
                    GroupNumber = newItem.GroupNumber,
                    IsTakeAway = newItem.IsTakeAway,
                    Labels = newItem.Labels,
                    Price = newItem.Price,
                    ProductId = newItem.ProductId,
                    Total = newItem.Total,
                    UseInServicePercentage = newItem.UseInServicePercentage && newItem.IsTakeAway == false,
                    WorkerPercent = newItem.WorkerPercent,
                    WorkerId = moveGuestToExistingOrderRequest.WorkerId,

                    GuestIdentity = guestIdMap[guestId],
                    OrderId = targetOrderId,
                    FromOrderId = moveGuestToExistingOrderRequest.FromTableOrderId,
                    MovedFromOrderAt = DateTime.Now,
                };
                // Only added to the context's change tracker; nothing is saved in this method.
                _dbContext.OrderItems.Add(orderItem);
                await _dbContext.HandleOrderItemWorkerPercent(orderItem, OrderType.Sale, "");
                orderItems.Add(orderItem);

            }
            return await _dbContext.ToIAmOrderItems(orderItems, newOrderItems);
        }

        /// <summary>
        /// Checks run in order and the first match decides the failure message; a closed order is
        /// one whose Closed value is not DateTime.MinValue.
        /// </summary>
        private static Result ValidateOrder(OrderMin orderMin, bool validateRestoredOrder = false)
        {
            if(orderMin == null)
            {
                return Result.CreateFail(Constants.EntityNotFound);
            }
            if(orderMin.SendedToTax)
            {
                return Result.CreateFail(Constants.CurrentOrderIsFiskalAndCannotBeUpdated);
            }
            if(orderMin.Closed != DateTime.MinValue)
            {
                return Result.CreateFail(Constants.CannotUpdateOrCloseOrderOrderAlreadyClosed);
            }
            if(orderMin.IsYandex)
            {
                return Result.CreateFail(Constants.YandexOrderCannotBeUpdated);
            }
            // Only when asked, a restored order is rejected once its worker shift has a close
            // time.
            if(validateRestoredOrder && orderMin.Restored && orderMin.WorkerShiftClosedAt != DateTime.MinValue)
            {
                return Result.CreateFail(Constants.RestoredOrderCannotAddNewItems);
            }
            return Result.Success;
        }



    }
}
