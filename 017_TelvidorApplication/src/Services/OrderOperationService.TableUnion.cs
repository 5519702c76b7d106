/*
 * Joins the open table orders of several tables into one main order. UnionTables first saves the
 * caller's order through CreateOrUpdateIncomingOrder. It then picks the main order: either that
 * saved order, or the order of a union that one target table already belongs to. It rejects the
 * union on splits, external or recorded payments, conflicting services or differing product
 * groups. The other orders are zeroed and marked as unioned, and their items, service item and
 * prepayments are reassigned to the main order in the tracked context. One SaveChangesAsync
 * follows, then the main order is recalculated and the result is built by UpdateUnionedOrder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Telvidor.Application.Services
{

    public partial class OrderOperationService : IOrderOperationService
    {
        /// <summary>
        /// Each rejected case returns a fail result carrying a code from Constants; workerId always
        /// overwrites the worker id in the request's order data.
        /// </summary>
        public async Task<ResultWithError<TableUnionedResult, CreatedOrUpdatedErrorResult>> UnionTables(
            UnionTablesRequest unionOrderRequest,
            int workerId)
        {
            // Only Id and Permissions are projected, so this Worker is a partial, untracked object
            // used just for the permission check.
            var worker = await _dbContext.Workers.Select(t => new Worker()
            {
                Id = t.Id,
                Permissions = t.Permissions
            }).
                FirstOrDefaultAsync(t => t.Id == workerId);

            if (worker == null || !worker.HasPermission("Order.CanUnionOrders"))
            {
                return ResultWithError<TableUnionedResult, CreatedOrUpdatedErrorResult>.CreateFail(Constants.WorkerDoesntHavePermission);
            }

            unionOrderRequest.UpdateOrderDto.WorkerId = workerId;

            var handleOrderResult = await CreateOrUpdateIncomingOrder(unionOrderRequest.UpdateOrderDto);
            if (!handleOrderResult.IsSuccess)
            {
                return ResultWithError<TableUnionedResult, CreatedOrUpdatedErrorResult>.CreateFail(
                    handleOrderResult.ErrorCode, handleOrderResult.Message, handleOrderResult.ErrorData);
            }

            // Uses the created order's id when a new order was made, otherwise the updated order's
            // id.
            var orderId = handleOrderResult.Value.OrderCreatedResponse != null
                ? handleOrderResult.Value.OrderCreatedResponse.OrderId
                : handleOrderResult.Value.OrderUpdatedResponse.OrderId;

            var mainOrder = await _dbContext.Orders
                .Include(f => f.OrderItems)
                .Include(f => f.ServiceItem).FirstOrDefaultAsync(f => f.Id == orderId);


            // An order with a ParentOrderId is refused as the head of a union.
            if (mainOrder.ParentOrderId != null)
            {
                return ResultWithError<TableUnionedResult, CreatedOrUpdatedErrorResult>.CreateFail(Constants.UnableUnionOrders_MainOrderIsSplitted);
            }

            var tablesOrders = await _tableOrderService.GetTablesOrders(unionOrderRequest.WithTablesIdList);
            // Counts distinct unioned OrderIds among the target tables, since every group has at
            // least one row; tables 7 and 8 sharing unioned order 40 give 1, while orders 40 and
            // 41 give 2.
            int unionedOrdersCount = tablesOrders.Where(t => t.OrderId > 0 && t.IsUnioned)
                .GroupBy(t => t.OrderId).Select(t => t.Count()).Count(count => count > 0);
            if (tablesOrders.Any(f => f.HaveOtherOrders))
                return ResultWithError<TableUnionedResult, CreatedOrUpdatedErrorResult>.CreateFail(Constants.UnableUnionOrders_OneOfTheTargetTableIsSplitted);

            if (unionedOrdersCount > 1)
            {
                return ResultWithError<TableUnionedResult, CreatedOrUpdatedErrorResult>.CreateFail(Constants.UnableUnionOrders_MoreThanOneTargetTablesUnioned);
            }

            if (unionedOrdersCount == 1 && mainOrder.IsUnioned)
            {
                return ResultWithError<TableUnionedResult, CreatedOrUpdatedErrorResult>.CreateFail(Constants.UnableUnionOrders_MainOrderAndTargetTablesAlreadyUnioned);
            }
            // When exactly one target table is already in a union, that union's order becomes the
            // main order, and the caller's own table joins the list of tables to merge.
            if (unionedOrdersCount == 1)
            {
                var unionedTargetMainOrder = tablesOrders.First(t => t.IsUnioned);
                // Detaching drops the first main order from change tracking, so it is not written
                // by the later SaveChangesAsync.
                _dbContext.Entry(mainOrder).State = EntityState.Detached;

                unionOrderRequest.WithTablesIdList = unionOrderRequest.WithTablesIdList.Concat(new[] { unionOrderRequest.TableId });

                mainOrder = await _dbContext.Orders
                    .Include(f => f.OrderItems)
                    .Include(f => f.ServiceItem).FirstOrDefaultAsync(f => f.Id == unionedTargetMainOrder.OrderId);

                orderId = mainOrder.Id;
            }

            // The stored union list is JSON of table ids; an empty or blank value means no earlier
            // union.
            IEnumerable<int> unionedTablesIdList = !string.IsNullOrWhiteSpace(mainOrder.UnionedTablesIdList)
                ? JsonSerializer.Deserialize<IEnumerable<int>>(mainOrder.UnionedTablesIdList)
                : Enumerable.Empty<int>();

            // The main order's own table is removed here and added back later. For example, with
            // the main order on table 9 storing [9,7], request tables [7,8] and TableId 5, the
            // list becomes [7,8,5]. TableModelId must be set on the main order.
            unionedTablesIdList = unionedTablesIdList
                .Concat(unionOrderRequest.WithTablesIdList)
                .Where(tableId => tableId != mainOrder.TableModelId.Value)
                .Distinct().ToList();

            // Loads the open table-type orders on the joined tables, with the items, payments and
            // service item that are moved later.
            var otherOrders = await _dbContext.Orders
                .Where(f => f.TableModelId != default)
                .Where(f => f.Closed == default && f.OrderType == OrderType.Table && unionedTablesIdList.Contains(f.TableModelId.Value))
                .Include(f => f.OrderItems)
                .Include(f => f.OrderPayments)
                .Include(f => f.ServiceItem)
                .Include(f => f.OrderPayments)
                .ToListAsync();

            // Orders whose external payment is paid or still processing block the whole union.
            if (otherOrders.Any(t => t.ExternalPaymentStatus == ExternalPaymentStatus.Paid || t.ExternalPaymentStatus == ExternalPaymentStatus.Processing))
                return ResultWithError<TableUnionedResult, CreatedOrUpdatedErrorResult>.CreateFail(Constants.UnableChangeOrder_OrderIsBlocked);

            if (otherOrders.SelectMany(t => t.OrderPayments).Any())
            {
                return ResultWithError<TableUnionedResult, CreatedOrUpdatedErrorResult>.CreateFail(Constants.UnableUnionOrders_OneOfTheTargetTableHasPayments);
            }

            // Both sequences are lazy and are evaluated again over otherOrders each time they are
            // enumerated.
            IEnumerable<int> othersProductGroupIdsList = otherOrders.Where(f => f.ProductGroupId != null).Select(f => f.ProductGroupId.Value);
            var serviceItemFilter = otherOrders.Where(f => f.HasService && f.ServiceItem != null && !f.ServiceItem.IsCanceled);
            var serviceItemsCount = serviceItemFilter.Count();

            // At most one active, non-canceled service may be carried over, and only if the main
            // order has none.
            if (serviceItemsCount > 1)
                return ResultWithError<TableUnionedResult, CreatedOrUpdatedErrorResult>.CreateFail(Constants.UnableUnionOrders_UnionedTablesHasActiveService);

            if (serviceItemsCount > 0 && mainOrder.HasService)
            {
                return ResultWithError<TableUnionedResult, CreatedOrUpdatedErrorResult>.CreateFail(Constants.UnableUnionOrders_MainOrderHasService);
            }


            if (mainOrder.ProductGroupId != null)
            {
                othersProductGroupIdsList = othersProductGroupIdsList.Concat(new[] { mainOrder.ProductGroupId.Value });
            }

            // Orders without a product group are ignored. For example, others [3,3] with main 3
            // give one group and pass, while main 4 gives two groups and fails.
            int productGroupCount = othersProductGroupIdsList.GroupBy(f => f).Count();
            if (productGroupCount > 1)
            {
                return ResultWithError<TableUnionedResult, CreatedOrUpdatedErrorResult>.CreateFail(Constants.UnableUnionOrders_ProductGroupDiffer);
            }

            // The list saved on every unioned order includes the main order's table, e.g.
            // [7,8,5,9].
            unionedTablesIdList = unionedTablesIdList.Concat(new[] { mainOrder.TableModelId.Value });

            var moveOrderItemsProcess = await TryMoveOthersOrderItemsToCollection(otherOrders, unionedTablesIdList, mainOrder.Id);
            if (!moveOrderItemsProcess.IsSuccess)
            {
                return ResultWithError<TableUnionedResult, CreatedOrUpdatedErrorResult>
                    .CreateFail(moveOrderItemsProcess.ErrorCode, moveOrderItemsProcess.Message);
            }

            // These steps only change tracked entities; nothing is written until the
            // SaveChangesAsync below, so all moves are saved together.
            Dictionary<int, IEnumerable<OrderItem>> ordersAndOrderItems = moveOrderItemsProcess.Value;
            await SetMainOrderServiceItem(mainOrder, ordersAndOrderItems, othersProductGroupIdsList);
            MoveServiceItemToMainOrder(mainOrder, serviceItemsCount, serviceItemFilter);
            MoveOrderItemsToMainOrder(ordersAndOrderItems, mainOrder.Id);
            MovePrePaymentsToMainOrder(otherOrders, mainOrder.Id);
            MakeMainOrderUnioned(mainOrder, unionedTablesIdList);

            await _dbContext.SaveChangesAsync();

            // The main order is reloaded and recalculated by orderId, which points at the switched
            // main order when an existing union was joined.
            mainOrder = await RecaluclateMainOrder(orderId);

            var result =
                await UpdateUnionedOrder(mainOrder, workerId, handleOrderResult.Value.OrderCreatedResponse,
                    handleOrderResult.Value.OrderUpdatedResponse, otherOrders);

            return ResultWithError<TableUnionedResult, CreatedOrUpdatedErrorResult>.CreateSuccess(result.Value);

        }

        /// <summary>
        /// Marks each other order as unioned under mainOrderId, clears its discounts and totals,
        /// and validates it. It returns a map from each order id to that order's items, or the
        /// first validation failure.
        /// </summary>
        private async Task<Result<Dictionary<int, IEnumerable<OrderItem>>>> TryMoveOthersOrderItemsToCollection(
            IEnumerable<Order> otherOrders, IEnumerable<int> tablesId, int mainOrderId)
        {
            var ordersAndOrderItems = new Dictionary<int, IEnumerable<OrderItem>>();
            var serializedTablesJson = JsonSerializer.Serialize(tablesId);
            foreach (var order in otherOrders)
            {
                order.IsUnioned = true;
                order.UnionedTablesIdList = serializedTablesJson;
                order.UnionedMainOrderId = mainOrderId;
                order.DiscountAmount = 0.00M;
                order.DiscountPercent = 0.00M;
                order.TotalDiscount = 0.00M;
                order.IsOrderReady = true;
                order.Total = 0;
                order.ItemTotal = 0;

                // DateTime.MinValue stands for no shift; it is also the value FirstOrDefaultAsync
                // gives when no shift row matches.
                var workerClosedAt = DateTime.MinValue;
                if (order.WorkerShiftId != null)
                {
                    workerClosedAt =
                        await _dbContext.WorkerShifts.Where(f => f.Id == order.WorkerShiftId).Select(t => t.Closed)
                            .FirstOrDefaultAsync();
                }

                var checkOrderResult = ValidateOrder(new OrderMin()
                {
                    SendedToTax = order.SendedToTax,
                    Closed = order.Closed,
                    Restored = order.Restored,
                    WorkerShiftClosedAt = workerClosedAt
                }, true);

                if (!checkOrderResult.IsSuccess)
                {
                    return Result<Dictionary<int, IEnumerable<OrderItem>>>.CreateFail(checkOrderResult.ErrorCode, checkOrderResult.Message);
                }

                // The items are captured before Complete is called, so the caller moves the list
                // as it stood here.
                ordersAndOrderItems.Add(order.Id, order.OrderItems);
                order.Complete();
            }

            return Result<Dictionary<int, IEnumerable<OrderItem>>>.CreateSuccess(ordersAndOrderItems);
        }

        /// <summary>
        /// Reassigns only payments flagged IsPrepay, logging each one with its source order, amount
        /// and payment method.
        /// </summary>
        private void MovePrePaymentsToMainOrder(IEnumerable<Order> orders, int mainOrderId)
        {
            var prepays = orders.SelectMany(t => t.OrderPayments).Where(t => t.IsPrepay);

            foreach (var prepay in prepays)
            {
                _logger.LogInformation(
                    "Предоплаты заказа {OrderId} на сумму amount {Amount} с типом {PaymentMethodId} перешли в заказ {mainOrderId} ",
                    prepay.OrderId, prepay.PaymentAmount, prepay.PaymentMethodId, mainOrderId);
                prepay.OrderId = mainOrderId;
            }
        }

        private void MoveOrderItemsToMainOrder(Dictionary<int, IEnumerable<OrderItem>> ordersAndOrderItems, int mainOrderId)
        {
            // This query reads the database, not pending tracked changes, so it sees the main
            // order's items as last saved, not the items being moved in.
            var mainOrderGuestIdentities = _dbContext.OrderItems
                .Where(t => mainOrderId == t.OrderId).Select(f => f.GuestIdentity)
                .Distinct().ToHashSet();

            foreach (var (key, value) in ordersAndOrderItems)
            {
                MoveOrderItemsToOrder(value, mainOrderGuestIdentities, key, mainOrderId);
            }
        }


        private void MoveServiceItemToMainOrder(Order mainOrder, int serviceItemsCount, IEnumerable<Order> serviceItemFilter)
        {
            // Given the earlier rejection of a service when the main order already has one, this
            // runs whenever exactly one active service was found among the other orders.
            if (serviceItemsCount == 1 && !mainOrder.HasService)
            {
                var serviceItem = serviceItemFilter.Select(f => f.ServiceItem).First();
                mainOrder.HasService = true;
                serviceItem.OrderId = mainOrder.Id;
            }
        }
    }
}
