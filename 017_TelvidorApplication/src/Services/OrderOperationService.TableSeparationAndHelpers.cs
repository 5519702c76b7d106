/*
 * Supports joining restaurant tables into one order and separating them again: it reprices joined
 * items from one product group, creates or updates the incoming order, marks and recomputes the
 * main order, and splits tables back off. A joined main order keeps its table ids as a JSON array
 * in UnionedTablesIdList, which MakeMainOrderUnioned writes and SeparateUnionedTables reads back
 * and shrinks. SetMainOrderServiceItem, MakeMainOrderUnioned and MoveLabelsUpTo change entities
 * without saving, while RecaluclateMainOrder and SeparateUnionedTables save through _dbContext.
 * The label helpers move labels between order items against a pool that shrinks as labels are
 * taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using Microsoft.EntityFrameworkCore;

namespace Telvidor.Application.Services
{
    public partial class OrderOperationService : IOrderOperationService
    {
        /// <summary>
        /// Uses the first id of othersProductGroupIdsList, because GroupBy keeps first-appearance
        /// order (for [7, 4, 7] the key is 7). An empty list changes nothing, and an unknown group
        /// throws ArgumentException before any item is touched.
        /// </summary>
        private async Task SetMainOrderServiceItem(Order mainOrder,
                Dictionary<int, IEnumerable<OrderItem>> ordersAndOrderItems,
                IEnumerable<int> othersProductGroupIdsList)
        {
            if (!othersProductGroupIdsList.Any())
                return;

            var unionTablesProductGroup = othersProductGroupIdsList.GroupBy(f => f).First();
            var mergeProductGroup = await _productService.GetDesktopProductByProductGroupId(unionTablesProductGroup.Key);
            if (mergeProductGroup == null)
                throw new ArgumentException($"Product group with id {unionTablesProductGroup.Key} not found ");

            foreach (var item in ordersAndOrderItems.Values.SelectMany(f => f))
            {
                // Every item in every joined order is repriced from this one product group; an
                // item whose product is absent from it keeps its current price and total.
                var product = mergeProductGroup.Products.FirstOrDefault(f => f.Id == item.ProductId);
                if (product == null)
                    continue;
                item.Price = product.Price;
                // For example, a price of 12.5 with count 3 gives a total of 37.5.
                item.Total = product.Price * item.Count;
            }

            mainOrder.ProductGroupId = unionTablesProductGroup.Key;
        }


        /// <summary>
        /// OrderId 0 means a new order and goes to the create service; any other id is updated. A
        /// failure passes on its code, message and error data. On success only the matching created
        /// or updated response is filled.
        /// </summary>
        private async Task<ResultWithError<UnionedOrderHandleResponse,CreatedOrUpdatedErrorResult>>  CreateOrUpdateIncomingOrder(IOrderUpdateDto updateOrderDto)
        {
            var unionedOrderHandleResponse = new UnionedOrderHandleResponse();
            if (updateOrderDto.OrderId == 0)
            {
                var createOrderResult = await _orderCreateService.CreateOrder(updateOrderDto);
                if (!createOrderResult.IsSuccess)
                    return ResultWithError<UnionedOrderHandleResponse, CreatedOrUpdatedErrorResult>.CreateFail(createOrderResult.ErrorCode,createOrderResult.Message,createOrderResult.ErrorData);
                unionedOrderHandleResponse.OrderCreatedResponse = createOrderResult.Value;
            }
            else
            {
                var updateOrderResult = await _orderUpdateService.UpdateOrder(updateOrderDto, null);
                if (!updateOrderResult.IsSuccess)
                    return ResultWithError<UnionedOrderHandleResponse, CreatedOrUpdatedErrorResult>.CreateFail(updateOrderResult.ErrorCode, updateOrderResult.Message, updateOrderResult.ErrorData);
                unionedOrderHandleResponse.OrderUpdatedResponse = updateOrderResult.Value;
            }

            return ResultWithError<UnionedOrderHandleResponse, CreatedOrUpdatedErrorResult>.CreateSuccess(unionedOrderHandleResponse);
        }

        /// <summary>
        /// Points UnionedMainOrderId at the order's own Id and stores the table ids as JSON, e.g.
        /// [3, 5] becomes "[3,5]".
        /// </summary>
        private void MakeMainOrderUnioned(Order mainOrder, IEnumerable<int> unionedTablesIdList)
        {
            mainOrder.IsUnioned = true;
            mainOrder.UnionedMainOrderId = mainOrder.Id;
            mainOrder.UnionedTablesIdList = JsonSerializer.Serialize(unionedTablesIdList);
        }

        /// <summary>
        /// Loads the items and service item so CalculateTotals sees every line. The service cost
        /// goes into the total only when the order has service and its service item uses the
        /// service percentage.
        /// </summary>
        private async Task<Order> RecaluclateMainOrder(int orderId)
        {
            var mainOrder = await _dbContext.Orders.Include(f => f.OrderItems).Include(f => f.ServiceItem).FirstOrDefaultAsync(f => f.Id == orderId);
            var totals = mainOrder.CalculateTotals();
            mainOrder.Total = totals.Total.CalculateTotalIfServiceItemExist(mainOrder.ServicePercentage, totals.ServiceCost, mainOrder.HasService && await _dbContext.DoOrderServiceItemUseServicePercent(mainOrder.Id));
            mainOrder.ItemTotal = totals.ItemTotal;
            mainOrder.TotalDiscount = totals.TotalDiscount;
            await _dbContext.SaveChangesAsync();
            return mainOrder;
        }

        public async Task<Result<SeparateUnionedTableResult>> SeparateUnionedTables(SeparateUnionedTableDto separateUnionedTableDto, int workerId)
        {
            // Only Id and Permissions are loaded for the check; a missing worker counts as lacking
            // permission.
            var worker = await _dbContext.Workers.Select(t => new Worker { Id = t.Id, Permissions = t.Permissions }).FirstOrDefaultAsync(t => t.Id == workerId);
            if (worker == null || !worker.HasPermission("Order.CanSeperateOrders"))
                return Result<SeparateUnionedTableResult>.CreateFail(Constants.WorkerDoesntHavePermission);

            var order = await _dbContext.Orders.FirstOrDefaultAsync(t => t.Id == separateUnionedTableDto.OrderId);
            if (order is null)
                return Result<SeparateUnionedTableResult>.CreateFail(Constants.EntityNotFound);

            if (!order.IsUnioned)
                return Result<SeparateUnionedTableResult>.CreateFail(Constants.UnableSeparateTable_OrderIsNotUnioned);

            // currentTablesIdList is a deferred query, evaluated again on each Any, Count or First
            // below. Example: stored [1, 2, 3, 4] minus [2, 3] leaves [1, 4]; separating every
            // table fails.
            var unionedTablesIdList = (JsonSerializer.Deserialize<IEnumerable<int>>(order.UnionedTablesIdList)!);
            var currentTablesIdList = unionedTablesIdList.Where(t => !separateUnionedTableDto.TablesIdShouldSeparate.Contains(t));
            if (!currentTablesIdList.Any())
                return Result<SeparateUnionedTableResult>.CreateFail(Constants.UnableSeparateTable_AtLeastOneTableShouldStay);

            // With one table left the order is no longer a join, so all join fields are cleared.
            if (currentTablesIdList.Count() == 1)
            {
                order.UnionedTablesIdList = null;
                order.IsUnioned = false;
                order.UnionedMainOrderId = null;
            }
            else
            {
                order.UnionedTablesIdList = JsonSerializer.Serialize(currentTablesIdList);
            }

            // If the order's own table was separated off, the order moves to the first remaining
            // table, e.g. from 2 to 1 when [1, 4] remain.
            if (!currentTablesIdList.Any(tableId => order.TableModelId.Value == tableId))
            {
                order.TableModelId = currentTablesIdList.First();
            }

            await _dbContext.SaveChangesAsync();
            var tablesIdShouldBeResetTemp = Enumerable.Empty<int>();
            var tablesIdShouldBeSetToFreeTemp = Enumerable.Empty<int>();

            // With stored [1, 2, 3, 4], when TableId is not separated (e.g. separating [3, 4] from
            // table 2), just those tables are reset and freed. An empty separation list also lands
            // here and gives empty lists.
            if (!separateUnionedTableDto.TablesIdShouldSeparate.Contains(separateUnionedTableDto.TableId))
            {
                tablesIdShouldBeResetTemp = separateUnionedTableDto.TablesIdShouldSeparate;
                tablesIdShouldBeSetToFreeTemp = separateUnionedTableDto.TablesIdShouldSeparate;
            }

            // Separating only TableId, e.g. [2], resets table 2 and frees the tables still joined,
            // [1, 3, 4].
            if (separateUnionedTableDto.TablesIdShouldSeparate.Count() == 1 &&
                separateUnionedTableDto.TablesIdShouldSeparate.First() == separateUnionedTableDto.TableId)
            {
                tablesIdShouldBeResetTemp = separateUnionedTableDto.TablesIdShouldSeparate;
                tablesIdShouldBeSetToFreeTemp = currentTablesIdList;
            }

            // Separating [2, 3] from table 2 resets both and frees 3 plus the remaining [1, 4].
            // TableId itself is not freed.
            if (separateUnionedTableDto.TablesIdShouldSeparate.Count() > 1 &&
                separateUnionedTableDto.TablesIdShouldSeparate.Contains(separateUnionedTableDto.TableId))
            {
                tablesIdShouldBeResetTemp = separateUnionedTableDto.TablesIdShouldSeparate;
                tablesIdShouldBeSetToFreeTemp = separateUnionedTableDto.TablesIdShouldSeparate.Where(t => t != separateUnionedTableDto.TableId).Concat(currentTablesIdList);
            }


            // The reported list is empty once the join is dissolved. ResetOrder is true when
            // TableId no longer belongs to the order.
            return Result<SeparateUnionedTableResult>.CreateSuccess(new SeparateUnionedTableResult
            {
                UnionedTablesIdList = currentTablesIdList.Count() == 1 ? Enumerable.Empty<int>() : currentTablesIdList,
                TablesIdShouldBeReset = tablesIdShouldBeResetTemp,
                TablesIdShouldBeSetToFree = tablesIdShouldBeSetToFreeTemp,
                ResetOrder = !currentTablesIdList.Contains(separateUnionedTableDto.TableId)
            });
        }

        /// <summary>
        /// True when any source label also appears among the destination labels, compared by
        /// ordinal equality; an empty list on either side gives false.
        /// </summary>
        private bool UniqueLabelValidation(IEnumerable<string> srcLabels, IEnumerable<string> destinationLabels)
        {
            return srcLabels.Any(t => destinationLabels.Any(dd => dd == t));
        }

        /// <summary>
        /// Validates the stored order as a hall update with its saved amounts and no items. A
        /// failure returns the validator's code and message; success returns the loaded order.
        /// </summary>
        private async Task<Result<Order>> ValidateOrderToTransferData(
            int orderId,
            int workerId)
        {
            var order = await _dbContext.Orders.Where(f => f.Id == orderId).FirstOrDefaultAsync();

            if (order == null)
                return Result<Order>.CreateFail(Constants.EntityNotFound);

            var orderValidatorResult = await _orderValidator.Validate(new UpdateOrderDto
            {
                OrderId = orderId,
                WorkerId = workerId,
                ItemTotal = order.ItemTotal,
                Total = order.Total,
                ServicePercentage = order.ServicePercentage,
                OrderType = OrderType.Hall,
                TableModelId = order.TableModelId,
                DiscountAmount = order.DiscountAmount,
                DiscountPercent = order.DiscountPercent,
                DeliverPrice = order.DeliverPrice,
                Change = order.Change,
                OrderItems = new List<OrderitemDto>()
            });

            if (!orderValidatorResult.IsSuccess)
                return Result<Order>.CreateFail(orderValidatorResult.ErrorCode, orderValidatorResult.Message);

            return Result<Order>.CreateSuccess(order);
        }

        /// <summary>
        /// True if <see cref="OrderItem.Labels"/> contains a non-whitespace string.
        /// </summary>
        private static bool HasRealLabels(OrderItem oi)
        {
            return oi.Labels != null && oi.Labels.Any(l => !string.IsNullOrWhiteSpace(l));
        }

        /// <summary>
        /// Non-null, non-empty, non-whitespace label strings, in their original order.
        /// </summary>
        private static List<string> NormalizeLabelPool(IEnumerable<string> labels)
        {
            // Returns a new list, so callers can remove entries without touching the input. Null
            // gives an empty list and duplicates stay, e.g. ["A", " ", null, "A"] gives ["A",
            // "A"].
            return (labels ?? Enumerable.Empty<string>()).Where(l => !string.IsNullOrWhiteSpace(l)).ToList();
        }

        /// <summary>
        /// Takes up to <paramref name="maxToMove"/> labels of <paramref name="src"/> that are present in <paramref name="labelsPool"/>
        /// off the source and removes those slots from the pool. Other values stay on the source.
        /// </summary>
        private List<string> MoveLabelsUpTo(OrderItem src, List<string> labelsPool, int maxToMove)
        {
            var moved = new List<string>();
            if (maxToMove <= 0 || src.Labels == null || src.Labels.Length == 0 || labelsPool.Count == 0)
                return moved;

            // Blank entries are left out here, so once the loop runs they are also gone from
            // src.Labels.
            var sourceLabels = src.Labels.Where(l => !string.IsNullOrWhiteSpace(l)).ToList();
            // Loops over a copy because matches are removed from sourceLabels inside the loop.
            // Each match uses one pool slot: source [A, A, B], pool [A, A] and max 3 move [A, A]
            // and leave [B]. With max 1, [A] moves and [A, B] stays.
            foreach (var l in sourceLabels.ToList())
            {
                if (moved.Count >= maxToMove)
                    break;

                var ix = labelsPool.IndexOf(l);
                if (ix < 0)
                    continue;
                moved.Add(l);
                labelsPool.RemoveAt(ix);
                sourceLabels.Remove(l);
            }

            src.Labels = sourceLabels.ToArray();
            return moved;
        }
    }
}
