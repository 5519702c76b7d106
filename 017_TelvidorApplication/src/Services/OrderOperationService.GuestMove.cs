/*
 * Moves a guest's order items from one table's order to another table, creating an empty order on
 * the target table if it has none. The worker's permission, the source order, the target's payment
 * state and split state, and the matching product group are checked first, and each rejection
 * returns a failed result. The items are then moved through MoveOrderItemsToOrder and saved. Both
 * orders are then reloaded with their items so their totals can be recalculated and saved a second
 * time. The result carries the moved and new items plus kitchen data for the target table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract;
using Telvidor.Application.Contract.Models.Common;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using Telvidor.Application.Services.Orders;
using Telvidor.Application.Contract.Models;
using Telvidor.Data.Schedule;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Mapster;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
namespace Telvidor.Application.Services
{
	public partial class OrderOperationService : IOrderOperationService
    {
	    /// <summary>
	    /// Each rejection returns a failed Result with an error code instead of throwing. Returns
	    /// on every path after the permission and validation checks.
	    /// </summary>
	    public async Task<Result<MovingGuestItemsResult>> MoveGuestItemsToAnotherTable(MoveGuestToAnotherTableRequest moveGuestToExistingOrderRequest)
        {
            // permismission
            var worker = await _dbContext.Workers
                .Select(t => new Worker()
                {
                    Id = t.Id,
                    Permissions = t.Permissions
                })
                .FirstOrDefaultAsync(t => t.Id == moveGuestToExistingOrderRequest.WorkerId);
            // Only Id and Permissions are projected. A worker that isn't found is treated the same
            // as one without the permission.
            if (worker == null || !worker.HasPermission("Order.CanMoveOrderItemsToAnotherOrder"))
            {
                return Result<MovingGuestItemsResult>.CreateFail(Constants.WorkerDoesntHavePermission);
            }

            // from
            var from = await _dbContext.Orders
                .Where(f => f.Id == moveGuestToExistingOrderRequest.FromTableOrderId)
                .Select(OrderSelectors.ToOrderMin)
                .FirstOrDefaultAsync();

            // The source order is loaded in the minimal OrderMin shape. ValidateOrder decides
            // whether it is usable, and its error code is passed through unchanged.
            var fromValid = ValidateOrder(from);
            if (!fromValid.IsSuccess)
            {
                return Result<MovingGuestItemsResult>.CreateFail(fromValid.ErrorCode);
            }

            // target
            var targetTable = await _tableOrderService.GetTableOrder(moveGuestToExistingOrderRequest.ToTableId);
            // A target with an external payment in the Wait or Created state is blocked from
            // changes.
            if (targetTable.ExternalPaymentStatus == ExternalPaymentStatus.Wait
                || targetTable.ExternalPaymentStatus == ExternalPaymentStatus.Created)
            {
                return Result<MovingGuestItemsResult>.CreateFail(Constants.UnableChangeOrder_OrderIsBlocked);
            }
            // A table whose order is split across several orders can't receive items.
            if (targetTable.HasOrder && targetTable.HaveOtherOrders)
            {
                return Result<MovingGuestItemsResult>.CreateFail(Constants.UnableMoveGuestItems_TargetOrderIsSplitted);
            }

            OrderMin? toOrder = null;
            if (targetTable.HasOrder)
            {
                toOrder = await _dbContext.Orders
                    .Where(f => f.Id == targetTable.OrderId)
                    .Select(OrderSelectors.ToOrderMin)
                    .FirstOrDefaultAsync();
            }

            // Moving onto the same order is rejected. The check only applies when the target
            // already had an order.
            if (toOrder != null && toOrder.Id == from.Id)
            {
                return  Result<MovingGuestItemsResult>.CreateFail(Constants.UnableMoveGuestItems_TargetOrderIsSameAsCurrent);
            }            

            // With no order on the target table, one is created with no items. Its service
            // percentage comes from the table's hall, it uses the source's product group, and the
            // acting worker is set as both creator and waiter.
            if (toOrder == null)
            {
                var tableOrder = await _dbContext.Tables.Select(t => new { Id = t.Id, Percent = t.Hall.Percent }).FirstOrDefaultAsync(t => t.Id == moveGuestToExistingOrderRequest.ToTableId);
                var createOrderDto = new CreateOrderDto
                {
                    TableModelId = moveGuestToExistingOrderRequest.ToTableId,
                    WorkerId = moveGuestToExistingOrderRequest.WorkerId,
                    OrderType = OrderType.Table,
                    ServicePercentage = tableOrder.Percent,
                    ProductGroupId = from.ProductGroupId,
                    WaiterId = moveGuestToExistingOrderRequest.WorkerId,
                    OrderItems = new List<OrderitemDto>(),                    
                };

                var createOrderResult = await this._orderCreateService.CreateOrder(createOrderDto);
                if (!createOrderResult.IsSuccess)
                {
                    return Result<MovingGuestItemsResult>.CreateFail(createOrderResult.ErrorCode, createOrderResult.Message);
                }

                // A local OrderMin holds only the new Id and the source's product group, so the
                // later product group check always passes for a freshly created order.
                toOrder = new OrderMin()
                {
                    Id = createOrderResult.Value.OrderId,
                    ProductGroupId = from.ProductGroupId,
                };
            }

            // The target is validated with the second argument set to true, unlike the source
            // check.
            var toValid = ValidateOrder(toOrder, true);
            if (!toValid.IsSuccess)
            {
                return Result<MovingGuestItemsResult>.CreateFail(toValid.ErrorCode);
            }

            // Items may only move between orders of the same product group.
            if (toOrder.ProductGroupId != from.ProductGroupId)
            {
                return Result<MovingGuestItemsResult>.CreateFail(Constants.UnableMoveGuestItemsToAnotherOrder_ProductGroupDiffer);
            }

            //move
            var orderItems = await this.MoveOrderItemsToOrder(moveGuestToExistingOrderRequest, toOrder.Id);

            // The first save persists the move before both orders are reloaded with their items
            // for recalculation.
            await _dbContext.SaveChangesAsync();

            var fromOrder = await _dbContext.Orders
                    .Include(t => t.OrderItems)
                    .Include(f => f.ServiceItem)
                    .FirstOrDefaultAsync(t => t.Id == moveGuestToExistingOrderRequest.FromTableOrderId);

            var toOrderValue = await _dbContext.Orders
                    .Include(t => t.OrderItems)
                    .Include(f => f.ServiceItem)
                    .FirstOrDefaultAsync(t => t.Id == toOrder.Id);

            // Totals are recomputed from the current items. The service cost is added via the
            // service percentage only when the order has a service item and that item uses the
            // service percent.
            var fromOrderTotals = fromOrder.CalculateTotals();
            var fromHasService = fromOrder.HasService && await _dbContext.DoOrderServiceItemUseServicePercent(fromOrder.Id);
            fromOrder.Total = fromOrderTotals.Total.CalculateTotalIfServiceItemExist(fromOrder.ServicePercentage, fromOrderTotals.ServiceCost, fromHasService);
            fromOrder.ItemTotal = fromOrderTotals.ItemTotal;
            fromOrder.TotalDiscount = fromOrderTotals.TotalDiscount;

            // Same recalculation for the target order, whether it existed before or was just
            // created.
            var toOrderTotals = toOrderValue.CalculateTotals();
            var toHasService = toOrderValue.HasService && await _dbContext.DoOrderServiceItemUseServicePercent(toOrderValue.Id);
            toOrderValue.Total = toOrderTotals.Total.CalculateTotalIfServiceItemExist(toOrderValue.ServicePercentage, toOrderTotals.ServiceCost, toHasService);
            toOrderValue.ItemTotal = toOrderTotals.ItemTotal;
            toOrderValue.TotalDiscount = toOrderTotals.TotalDiscount;
            
            // The second save stores the recalculated Total, ItemTotal and TotalDiscount of both
            // orders.
            await _dbContext.SaveChangesAsync();

            // Names are loaded for the source order's creator and for the moving worker, keyed by
            // worker Id.
            var worksers = await _dbContext.Workers
                .Where(f => f.Id == fromOrder.WorkerCreateId || f.Id == moveGuestToExistingOrderRequest.WorkerId)
                .Select(f => new { Id = f.Id, Name = f.Name }).ToDictionaryAsync(f => f.Id, f => f.Name);

            // TryGetValue leaves the name at its default value when the Id isn't in the
            // dictionary. A null WorkerCreateId is looked up as the default Id.
            worksers.TryGetValue(toOrderValue.WorkerCreateId.GetValueOrDefault(), out var workerCreatename);
            worksers.TryGetValue(moveGuestToExistingOrderRequest.WorkerId, out var workerMovename);

            // kitchendata
            var toTableOrder = await _dbContext.Tables.Where(t => t.Id == toOrderValue.TableModelId)
                .Select(f => new { Id = f.Id, Title = f.Title, HallTitle = f.Hall.Title }).FirstOrDefaultAsync();

			// Item2 of the move result is reported as the new items, both in the kitchen data and
			// in NewOrderItems, and Item1 as the updated items. The kitchen data uses the local
			// time, the source order number and the target table's title and hall.
			var result = new MovingGuestItemsResult
			{
                TargetTableId = toOrderValue.TableModelId.GetValueOrDefault(),
                FromTableId = fromOrder.TableModelId.GetValueOrDefault(),
                TargetOrderId = toOrder.Id,
                OrderKitchenData = new OrderKitchenData
                (
		            DateTime.Now,
				    "",
				    fromOrder.OrderNumber,
				    workerCreatename,
				    workerMovename,
				    toTableOrder.Title,
				    toTableOrder.HallTitle,
				    toTableOrder.Id,
				    OrderType.Table,
				    orderItems.Item2
			    ),
                NewOrderItems = orderItems.Item2,
                UpdatedOrderItems = orderItems.Item1,
                ToOrderNumber = toOrderValue.OrderNumber
            };

            // Success is returned only after both saves have completed.
            return Result<MovingGuestItemsResult>.CreateSuccess(result);
        }
    }
}
