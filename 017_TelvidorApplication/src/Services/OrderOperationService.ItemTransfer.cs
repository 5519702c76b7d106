using Telvidor.Application.Extensions;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Enums;
using TelviDor.Shared.Extensions;
using TelviDor.Shared.Helpers;
using TelviDor.Shared.Responses;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Telvidor.Application.Services
{
    public partial class OrderOperationService : IOrderOperationService
    {
        /// <summary>
        /// Moves items from one order to a table's order, opening a new order on that table when
        /// dto.ToOrderId is 0. Both orders then have their printed-cheque flag cleared and are
        /// recalculated.
        /// </summary>
        public async Task<Result> TransferOrderItemToAnotherOrders(
            TransferOrderItemsToAnotherTableDto dto,
            int originalOrderId,
            int workerId
        )
        {
            var originalOrder = await ValidateOrderToTransferData(originalOrderId, workerId);

            if (originalOrder.IsSuccess == false)
                return originalOrder;

            Order destinationOrder = null;

            // A ToOrderId of 0 means no order exists on the target table yet, so one is created
            // and saved first to get the Id used in the lookups below.
            if (dto.ToOrderId == 0)
            {
                var table = await _dbContext.Tables
                    .Select(t => new { t.Id, Percent = t.Hall.Percent })
                    .FirstOrDefaultAsync(t => t.Id == dto.ToTableId);

                destinationOrder = new Order()
                {
                    Created = DateTime.Now,
                    WorkerCreateId = workerId,
                    WaiterId = workerId,
                    TableModelId = dto.ToTableId,
                    OrderNumber = await _orderNumberProvider.GetOrderNumber(0),
                    OrderType = OrderType.Table,
                    OrderStatus = OrderStatus.Created,
                    ServicePercentage = table.Percent,
                    // the open day shift, as OrderService stamps every new order
                    ShiftId = (await _dbContext.GetActiveShift())?.Id
                };

                _dbContext.Orders.Add(destinationOrder);

                await _dbContext.SaveChangesAsync();

                // dto is changed here so the label lookup, the item move and the recalculation all
                // use the new order's Id.
                dto.ToOrderId = destinationOrder.Id;
            }
            else
            {
                var existingOrder = await ValidateOrderToTransferData(dto.ToOrderId, workerId);

                if (existingOrder.IsSuccess == false)
                    return existingOrder;

                var destinationChequePrinted = await _dbContext.Orders
                    .AnyAsync(t => t.Id == dto.ToOrderId && t.ChequePrinted);

                var hasLockOrderAfterChequePrinted = await _dbContext.ApplicationSetting
                                                                     .AnyAsync(t => t.LockOrderAfterChequePrinted);

                var worker = await _dbContext.Workers
                    .Include(t => t.Permissions)
                    .FirstOrDefaultAsync(t => t.Id == workerId);

                bool workerHasPermissions = worker != null
                    && !worker.IsDeleted
                    && worker.HasPermission("Order.CanModifyOrderBeignOrderLocked");

                // An order locked after its cheque is printed can still be changed by a worker who
                // holds the lock-override permission.
                if (destinationChequePrinted && hasLockOrderAfterChequePrinted && !workerHasPermissions)
                    return Result.CreateFail(Constants.UnableChangedOrder_PreCheked);

                destinationOrder = existingOrder.Value;
            }

            var labels = await _dbContext.OrderItems
                .Where(t => t.OrderId == dto.ToOrderId)
                .Select(t => t.Labels)
                .ToListAsync();

            // The transfer is refused when a label being moved is judged by UniqueLabelValidation
            // to clash with labels already on the destination order.
            if (dto.Labels.Any() && UniqueLabelValidation(dto.Labels, labels.SelectMany(t => t)))
            {
                _logger.LogError("Некоторые маркировки встречаются в заказе переноса");

                return Result.CreateFail(Constants.UnableTransferProduct_DestOrderSameLabel);
            }

            // Both orders are changed by the transfer, so any printed cheque no longer matches
            // them and the flag is cleared on each.
            originalOrder.Value.ChequePrinted = false;
            destinationOrder.ChequePrinted = false;

            await _dbContext.SaveChangesAsync();

            await HandleMovingPartOrderItemsToAnotherTable(dto, originalOrderId, workerId);

            // Both totals are rebuilt only after the items have moved, so the source and
            // destination each reflect their new contents.
            await RecalculateOrder(originalOrderId);

            await RecalculateOrder(dto.ToOrderId);

            return Result.Success;
        }

#if false // second copy of this check (cheque lock only, Result API of another version); OrderOperationService.TableSeparationAndHelpers.cs holds the one used
        /// <summary>
        /// Loads an order and fails only when its cheque is printed, the application setting locks
        /// printed orders, and the worker lacks the override permission. An active worker is needed
        /// for that permission to count.
        /// </summary>
        private async Task<Result<Order>> ValidateOrderToTransferData(int orderId, int workerId)
        {
            var order = await _dbContext.Orders.FirstOrDefaultAsync(t => t.Id == orderId);

            if (order.ChequePrinted)
            {
                var hasLockOrderAfterChequePrinted = await _dbContext.ApplicationSetting
                                                                     .AnyAsync(t => t.LockOrderAfterChequePrinted);

                var worker = await _dbContext.Workers
                    .Include(t => t.Permissions)
                    .FirstOrDefaultAsync(t => t.Id == workerId);

                bool workerHasPermissions = worker != null
                    && !worker.IsDeleted
                    && worker.HasPermission(WorkerPermissionNames.CanModifyOrderBeignOrderLocked);

                if (hasLockOrderAfterChequePrinted && !workerHasPermissions)
                    return Result.CreateFail(Constants.UnableChangedOrder_PreCheked);
            }

            return order;
        }
#endif

#if false // another version of the order return (return items, write-off reasons, product cards and kitchen hub of another program); the contract ReturnOrder is served by OrderOperationService.OrderReturn.cs
        /// <summary>
        /// Creates a return order from items of an existing order. It reduces or closes the
        /// original lines, adjusts stock when this is a sale, and recalculates both orders.
        /// </summary>
        public async Task<Result> CreateNewOrderReturnOrder(
            ReturnOrderDto dto,
            int workerId,
            int originalOrderId
        )
        {
            var order = await ValidateReturnOrderData(originalOrderId, workerId);

            if (order.IsSuccess == false)
                return order;

            if (!dto.OrderNumber.IsEmpty())
            {
                // A caller-supplied order number must not clash with an existing one; without one,
                // the provider generates a number.
                var isNew = await CheckOrderNumberForUnique(dto.OrderNumber, null);

                if (isNew == Constants.OrderNumberIsNotUnique_NewOrder)
                    return Result.CreateFail(Constants.OrderNumberIsNotUnique_NewOrder);
            }

            var orderReturn = new OrderReturn
            {
                OrderNumber = dto.OrderNumber ?? await _orderNumberProvider.GetOrderNumber(OrderType.OrderBackWork),
                OrderType = OrderType.OrderBackWork,
                OrderStatus = OrderStatus.Opened,
                Created = DateTime.Now,
                TableModelId = dto.TableId,
                WaiterId = workerId,
                WorkerCreateId = workerId,
                TransferredFromOrder = order.Value.Order
            };

            var productsIdList = dto.Items.Select(t => t.ProductId);

            var productsData = await MapProductsToDictionary(productsIdList);

            var productIdIngredientIdPairs = await MapProductIdsIngredientIdsToPairsDictionary(productsIdList);

            var productIdCategoryIdProducts = await MapProductIdsCategoryIdsToPairsDictionary(productsIdList);

            var shift = await _applicationSettingService.GetActiveShift();

            if (shift.IsSuccess == false)
                return Result.CreateFail(shift.ErrorMessage);

            // Both dictionaries stay null unless this is a sale and stock-warehouse sales are
            // switched on; every later read of them sits behind that same check.
            Dictionary<int, decimal> ingredientsQuantities = null;
            Dictionary<int, decimal> productsQuantities = null;

            if (dto.Sale
                && FlagUtils.IsSetFlag(ApplicationSettingKeys.PlaySaleProductFromStockWarehouse))
            {
                ingredientsQuantities = await MapIngredientIdQuantityToPairDictionary(productsIdList);

                productsQuantities = await _ingredientService.GetProductsQuantities(dto.Items);
            }

            // The low-stock events are collected during the loop and handled once the changes are
            // saved.
            var lowStockChangeEvents = new ConcurrentBag<LowCountChangedEventModel>();

            foreach (var item in dto.Items)
            {
                var reasonWriteOff = await _dbContext.ReasonWriteOff
                    .Select(t => new { t.Id, t.IsSystem })
                    .FirstOrDefaultAsync(t => t.Id == item.ReasonWriteOffId);

                // A zero price is accepted only for products whose entry in productsData is true;
                // any other product must carry an explicit price.
                if (item.Price == 0 && !productsData[item.ProductId])
                {
                    return Result.CreateFail(Constants.UnableReturnProduct_SetPriceForNonMenuProduct);
                }

                // The kind of return and the write-off reason must agree: a full delete needs a
                // system reason, and a partial return must not use one.
                if (item.IsFullDelete && !reasonWriteOff.IsSystem)
                {
                    return Result.CreateFail(Constants.UnableReturnProduct_ReasonFullRevertMustBeSystem);
                }

                if (!item.IsFullDelete && reasonWriteOff.IsSystem)
                {
                    return Result.CreateFail(Constants.UnableReturnProduct_OnlySystemReasonForFullRevert);
                }

                var orderItems = order.Value.Order.OrderItems
                    .Where(t => t.ProductId == item.ProductId);

                // The returned count is checked against the actual order lines for this product
                // only. For example, with actual lines of 2 and 3 units, returning 6 fails and
                // returning 5 passes.
                if (item.LittlesCount > orderItems.Where(t => t.IsActual).Sum(t => t.LittlesCount))
                    return Result.CreateFail(Constants.UnableReturnSpecifiedCount_RegisteredInOrder);

                if (dto.Sale)
                {
                    if (FlagUtils.IsSetFlag(ApplicationSettingKeys.PlaySaleProductFromStockWarehouse))
                    {
                        if (productIdIngredientIdPairs.Any(t => t.Key == item.ProductId))
                        {
                            var ingredientsIdList = productIdIngredientIdPairs
                                .Where(t => t.Key == item.ProductId)
                                .Select(t => t.Value)
                                .ToArray();

                            var ingredientsWarehouses = await _dbContext.IngredientWarehouses
                                .Where(t => ingredientsIdList.Contains(t.IngredientId))
                                .ToListAsync();

                            var warehousesIdList = ingredientsWarehouses.Select(t => t.WarehouseId);

                            var consumption = await _ingredientService
                                .GetProductIngredientsConsumption(item.ProductId, item.LittlesCount, warehousesIdList);

                            foreach (var ingredient in consumption)
                            {
                                var ingredientWarehouse = ingredientsWarehouses
                                    .FirstOrDefault(t => t.IngredientId == ingredient.IngredientId
                                        && t.WarehouseId == ingredient.WarehouseId);

                                // Stock is reduced in the tracked warehouse rows and written by
                                // the single SaveChangesAsync after the loop, so the stock change
                                // is stored together with the return items.
                                ingredientWarehouse.RemainingCount -= ingredient.DefaultUnitQuantity;
                            }
                        }
                    }
                }

                var ingredientsIds = await _dbContext.Ingredients
                    .Where(t => t.ProductId == item.ProductId)
                    .Select(t => t.Id)
                    .ToListAsync();

                var productsCardItems = await _dbContext.ProductsCardItems
                    .Where(t => t.ProductId == item.ProductId)
                    .Select(t => new { t.ProductCardId, t.ProductId, t.Count, t.Measure })
                    .ToListAsync();

                var orderReturnItem = new OrderReturnItem
                {
                    IsActual = dto.Sale,
                    ProductId = item.ProductId,
                    ReasonWriteOffId = item.ReasonWriteOffId,
                    OrderReturn = orderReturn,
                    LittlesCount = item.LittlesCount,
                    Comment = item.Comment,
                    CheckCount = item.CheckCount,
                    Price = item.Price,
                    IsMarkedProduct = item.IsMarkedProduct,
                    CheckCode = item.CheckCode,
                    ProductStatus = item.ProductStatus,
                    OrderItemId = orderItems.Last().Id,
                    ConsumptionsForProductCard = productsCardItems.Select(t => new ConsumptionForProductCard()
                    {
                        ProductCardId = t.ProductCardId,
                        ProductId = t.ProductId,
                        Count = t.Count,
                        Measure = t.Measure,
                        IngredientId = ingredientsIds.Count > 0
                            ? ingredientsIds[0]
                            : (int?)null
                    }).ToList()
                };

                _dbContext.OrdersReturnItems.Add(orderReturnItem);

                if (dto.Sale)
                {
                    if (FlagUtils.IsSetFlag(ApplicationSettingKeys.PlaySaleProductFromStockWarehouse))
                    {
                        if (productIdIngredientIdPairs.Any(t => t.Key == item.ProductId))
                        {
                            orderReturn.OrderStatus = OrderStatus.ClosedWithCash;
                        }
                        else
                        {
                            var lowStockProduct = await _ingredientService
                                .PlaySaleInStockProduct(item.ProductId, OrderType.ReturnOrder, item.LittlesCount);

                            lowStockChangeEvents.Add(lowStockProduct);
                        }

                        if (productIdCategoryIdProducts.Any(t => t.Key == item.ProductId))
                        {
                            // The stock menu entry is removed when the return uses up the
                            // remaining quantity. For example, 3 in stock and 3 returned gives 0,
                            // so the product is taken off.
                            var needRemoveProduct = productsQuantities[item.ProductId] - orderReturnItem.LittlesCount <= 0;

                            await _applicationSettingService.UpdateProductsInStockMenu(
                                item.ProductId,
                                needRemoveProduct,
                                OrderType.ReturnOrder,
                                orderReturnItem
                            );
                        }
                    }
                    else
                    {
                        orderReturn.OrderStatus = OrderStatus.ClosedWithCash;
                    }
                }

                var remainingCount = item.LittlesCount;

                foreach (var orderItem in orderItems)
                {
                    if (!orderItem.IsActual || remainingCount <= 0)
                        continue;

                    // The returned count is shared out between the actual matching lines. A line
                    // at or below the remaining count is marked not actual, while a larger line is
                    // reduced.
                    if (orderItem.LittlesCount - remainingCount <= 0)
                    {
                        remainingCount -= orderItem.LittlesCount;
                        orderItem.IsActual = false;
                    }
                    else
                    {
                        orderItem.LittlesCount -= remainingCount;
                        remainingCount = 0;
                    }

                    // When several lines are changed, the prepare time of the last one is the one kept.
                    orderReturnItem.PrepareTime = orderItem.PrepareTime;
                }
            }

            // The order is saved before recalculation so the return order has its generated Id and
            // the changed lines are stored when both totals are rebuilt.
            await _dbContext.SaveChangesAsync();

            await RecalculateOrder(originalOrderId);

            await RecalculateOrder(orderReturn.Id);

            HandleLowStockChangeEvents(lowStockChangeEvents);

            // The hub reload is not awaited, so this call does not wait for it to finish.
            _ = _culinaryHub.ReloadOrders();

            return Result.Success;
        }
#endif
    }
}
