/*
 * Records a return against a closed, non-canceled order. Each requested quantity is checked
 * against what was sold minus what earlier non-canceled returns already took back, and each item
 * becomes a return line priced from the order and tied to the worker's current shift. When goods
 * go back to the warehouse, the ingredients those products consume are added back to per-warehouse
 * ingredient stock, and stock rows are created where missing. A payment record is attached when
 * the returned amount is positive, and a single SaveChangesAsync persists everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Mapster;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Telvidor.Application.Services
{
    public partial class OrderOperationService : IOrderOperationService
    {
        public async Task<Result> ReturnOrder(ReturnOrderDto dto, int workerId)
        {
            var order = await _dbContext.Orders.Include(t => t.OrderItems).FirstOrDefaultAsync(t => t.Id == dto.OrderId);

            if (order == null)
            {
                return Result.CreateFail(Constants.EntityNotFound);
            }

            if (order.IsCanceled)
            {
                return Result.CreateFail(Constants.EntityCanceled);
            }

            // Closed equal to DateTime.MinValue marks an order that was never closed, so only
            // closed orders pass this check.
            if (order.Closed == DateTime.MinValue)
            {
                return Result.CreateFail(Constants.UnableReturnOrder_OrderIsNotClosed);
            }

            // Sums, per product, the quantities already returned for this order, skipping canceled
            // returns, so repeated returns cannot take back more than was sold.
            var returnedProductsDict = await _dbContext.OrderReturnLines
                .Where(t => t.OrderReturn.OrderId == order.Id && (int) t.OrderReturn.Status != (int) OrderReturnStatus.Canceled)
                .GroupBy(t => t.ProductId)
                .Select(g => new {ProductId = g.Key, Quantity = g.Sum(t => t.Quantity)})
                .ToDictionaryAsync(t => t.ProductId, t => t.Quantity);

            // If the shift lookup fails, the method returns before anything is added to the
            // context.
            var shiftResult = await _shiftService.GetAppropriateShift(workerId);

            if (!shiftResult.IsSuccess)
            {
                return Result.CreateFail(shiftResult.ErrorCode, shiftResult.Message);
            }

            var orderReturn = new OrderReturn
            {
                CreatedById = workerId,
                ReturnDate = DateTime.Now,
                Reason = dto.Reason,
                OrderId = dto.OrderId,
                ReturnToWarehouse = dto.ReturnToWarehouse,
                OrderReturnLines = new List<OrderReturnLine>(),
                OrderReturnIngredientLines = new List<OrderReturnIngredientLine>(),
                WorkerShiftId = shiftResult.Value.Id,
                Status = OrderReturnStatus.New
            };

            var productsIdList = dto.Items.Select(t => t.ProductId);

            var productsIdWithWarehouseId = await _dbContext.Products
                .Where(t => productsIdList.Contains(t.Id))
                .Select(t => new {t.Id, t.WarehouseId})
                .ToDictionaryAsync(t => t.Id, t => t.WarehouseId);

            foreach (var item in dto.Items)
            {
                var selectedItems = order.OrderItems.Where(t => t.ProductId == item.ProductId);

                returnedProductsDict.TryGetValue(item.ProductId, out var count);

                // Example: the order sold 5 of a product and earlier returns took 2; a request for
                // 4 fails because 5 - 2 < 4, while a request for 3 passes. Zero or negative
                // quantities are rejected as well.
                if (item.Qty <= 0 || selectedItems.Sum(t => t.Count) - count < item.Qty)
                {
                    var product = await _dbContext.Products.Select(t => new {t.Title, t.Id})
                        .FirstOrDefaultAsync(t => t.Id == item.ProductId);

                    return Result.CreateFail(Constants.UnableReturnOrder_NotEnoughProducts, product.Title);
                }

                // Updating the running total means that a product listed twice in dto.Items is
                // checked against the same remaining limit.
                returnedProductsDict[item.ProductId] = count + item.Qty;

                // The line's price is taken from the first order item for this product, and its
                // warehouse comes from the product lookup made before the loop.
                var selectedItem = selectedItems.First();
                var orderReturnLine = new OrderReturnLine()
                {
                    ProductId = item.ProductId,
                    Quantity = item.Qty,
                    Price = selectedItem.Price,
                    Amount = selectedItem.Price * item.Qty,
                    WarehouseId = productsIdWithWarehouseId[item.ProductId]
                };

                orderReturn.OrderReturnLines.Add(orderReturnLine);
            }

            if (dto.ReturnToWarehouse)
            {
                // Quantities are summed per product before the call, so duplicate entries produce
                // a single consumption request for that product.
                var ingredientsInProducts =
                    await _ingredientConsumptionService.GenerateConsumptionByProductId(
                        dto.Items.GroupBy(t => t.ProductId).ToDictionary(g => g.Key, g => g.Sum(t => t.Qty)));

                var warehousesIdList = ingredientsInProducts.Select(t => t.WarehouseId).Distinct().ToArray();
                var ingredientsIdList = ingredientsInProducts.Select(t => t.IngredientId).Distinct().ToArray();

                // Loads the existing stock rows for the needed ingredients and warehouses in one
                // query. Because the filter matches any combination of the two lists, the loop
                // below still matches exact ingredient and warehouse pairs.
                var list = await _dbContext.IngredientWarehouses
                    .Where(x => ingredientsIdList.Contains(x.IngredientId) && warehousesIdList.Contains(x.WarehouseId.Value)).ToListAsync();

                foreach (var item in ingredientsInProducts)
                {
                    var warehouse = list.FirstOrDefault(t =>
                        t.IngredientId == item.IngredientId && t.WarehouseId == item.WarehouseId);

                    if (warehouse == null)
                    {
                        // A missing pair is fetched or created and then added to the local list,
                        // so later items with the same pair reuse that row.
                        warehouse = await _dbContext.GetOrCreateIngredientWarehouse(item.IngredientId, item.WarehouseId);

                        list.Add(warehouse);
                    }

                    var orderReturnIngredientLine = new OrderReturnIngredientLine()
                    {
                        IngredientWarehouse = warehouse,
                        TotalConsumeCount = item.Quantity,
                        SelfPrice = item.SelfPrice
                    };

                    orderReturn.OrderReturnIngredientLines.Add(orderReturnIngredientLine);
                    // Stock is increased here in memory and is written by the save below.
                    warehouse.Count += item.Quantity;
                }
            }

            var amount = orderReturn.OrderReturnLines.Sum(t => t.Amount);

            // No payment is created when the total is zero, for example when every returned line
            // has a zero price.
            if (amount > decimal.Zero)
            {
                orderReturn.OrderReturnPayment = new OrderReturnPayment()
                {
                    Amount = amount,
                    PaymentMethodId = dto.PaymentMethodId
                };
            }

            _dbContext.OrderReturns.Add(orderReturn);

            // This single save writes the return, its lines, the ingredient lines, the payment and
            // the stock changes together.
            await _dbContext.SaveChangesAsync();

            return Result.Success;
        }
    }
}
