/*
 * Applies an edit to an existing order and returns the order's new state. UpdateOrder loads the
 * order with its payments and validates the request. It checks payments when the order is
 * completed at once, resolves the shift and worker percentages, and hands the item list to
 * UpdateOrderItem. UpdateOrderItem sorts items into new, changed and removed, and
 * SplitRemovedOrderItemByReasons spreads removed quantities over cancel reasons. HandlePayments
 * then edits the payment collection, totals are written, and a correction transaction may be
 * created. All of these change entities in the one shared DbContext, and they are committed by a
 * single SaveChangesAsync in UpdateOrder. Stock is reserved only after that save succeeds, and the
 * response is built from a few further reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Domain.Entities.Common;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Models.Common;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Telvidor.Application.Services
{
    public class OrderUpdateService : IOrderUpdateService
    {
        /// <summary>
        /// Shared by every method here: entities loaded, added or removed through it in
        /// UpdateOrderItem and HandlePayments stay pending until UpdateOrder calls
        /// SaveChangesAsync.
        /// </summary>
        private readonly TelviDorDbContext _dbContext;
        private readonly ILogger<OrderUpdateService> _logger;
        private readonly IWarehouseStockService _warehouseStockService;
        private readonly IShiftQueryService _shiftService;
        private readonly IOrderValidator _orderValidator;
        private readonly IPaymentTransactionService _paymentTransactionService;
        private readonly ICustomerHandleService _customerHandleService;

        public OrderUpdateService(
                TelviDorDbContext dbContext,
                ILogger<OrderUpdateService> logger,
                IWarehouseStockService warehouseStockService,
                IShiftQueryService shiftService,
                IOrderValidator orderValidator,
                IPaymentTransactionService paymentTransactionService,
                ICustomerHandleService customerHandleService)
        {
            _dbContext = dbContext;
            _logger = logger;
            _warehouseStockService = warehouseStockService;
            _shiftService = shiftService;
            _orderValidator = orderValidator;
            _paymentTransactionService = paymentTransactionService;
            _customerHandleService = customerHandleService;
        }

        /// <summary>
        /// Each failing stage returns a fail result with its own error code. The terminal token is
        /// used only to learn whether the caller is a mobile device, which decides whether stored
        /// item labels are overwritten.
        /// </summary>
        public async Task<ResultWithError<UpdatedOrderResponse, CreatedOrUpdatedErrorResult>> UpdateOrder(IOrderUpdateDto updateOrderDto, string terminalToken = null)
        {
            // check terminal device type
            var terminalData = string.IsNullOrEmpty(terminalToken) ? null : await _dbContext.Terminals
                .Select(t => new {t.DeviceType, t.Token})
                .FirstOrDefaultAsync(t => t.Token == terminalToken);

            // Payments are loaded with their methods because the cash payment is later found by
            // PaymentMethod.Type, and HandlePayments edits this same tracked collection.
            var existedOrder = await _dbContext.Orders
                .Include(t => t.OrderPayments).ThenInclude(t => t.PaymentMethod)
                .FirstOrDefaultAsync(t => t.Id == updateOrderDto.OrderId);
            // A missing order fails before validation runs, so the validator only ever sees
            // requests for existing orders.
            if (existedOrder == null) return ResultWithError<UpdatedOrderResponse, CreatedOrUpdatedErrorResult>.CreateFail(Constants.EntityNotFound);
            var validationResult = await _orderValidator.Validate(updateOrderDto);
            if (!validationResult.IsSuccess)
            {
                return ResultWithError<UpdatedOrderResponse, CreatedOrUpdatedErrorResult>.CreateFail(validationResult.ErrorCode, validationResult.Message);
            }

            // The check only bites for an instant completion that is not a debt; otherwise
            // IsUpdedOrderPaymentsValid returns true.
            var updatedPaymentsIsValid = await IsUpdedOrderPaymentsValid(updateOrderDto, existedOrder);
            if(!updatedPaymentsIsValid)
                return ResultWithError<UpdatedOrderResponse, CreatedOrUpdatedErrorResult>.CreateFail(Constants.OrderTotalDoesNotMatchWithPayments);
            int? activeShiftId = null;
            if (updateOrderDto.InstantlyCompleteOrder)
            {
                // An instant completion requires WorkerId; if it is null, Value throws
                // InvalidOperationException.
                var shiftResult = await _shiftService.GetAppropriateShift(updateOrderDto.WorkerId!.Value);

                if (!shiftResult.IsSuccess)
                {
                    return ResultWithError<UpdatedOrderResponse, CreatedOrUpdatedErrorResult>.CreateFail(shiftResult.ErrorCode);
                }

                activeShiftId = shiftResult.Value.Id;
                // An order keeps the shift it already had, and only an order without a shift is
                // attached to the active one. That difference is what haveToSendVkOrder tests
                // below.
                existedOrder.Complete(updateOrderDto.WorkerId);
                if (!existedOrder.WorkerShiftId.HasValue)
                {
                    existedOrder.WorkerShiftId = shiftResult.Value.Id;
                }
            }

            // Without customer data in the request, the stored ids are copied in so the later
            // assignment under FromCompleteViewModel has values. PhoneNumber stays whatever
            // Default holds.
            CustomerAndAddress customerAndAddress = CustomerAndAddress.Default;
            if (updateOrderDto.CustomerOrderDto != null)
            {
                customerAndAddress = await _customerHandleService.HandleCustomer(updateOrderDto.CustomerOrderDto);
            }
            else
            {
                customerAndAddress.CustomerAddressId = existedOrder.CustomerAddressId;
                customerAndAddress.CustomerId = existedOrder.CustomerId;
            }

            if (updateOrderDto.InstantlyCompleteOrder)
            {
                // Percentages are looked up from the stored waiter, creating and closing workers,
                // with the phone resolved above. The waiter share is kept only for order type 0
                // and set to 0 for every other type.
                var (workerCreateCahierPercent, workerCloseCahierPercent, waiterPercent) =
                    await _dbContext.GetWorkersPercent(existedOrder.WaiterId,
                        existedOrder.WorkerCreateId, existedOrder.WorkerCloseId, 
                        existedOrder.OrderType,
                        customerAndAddress.PhoneNumber);
                existedOrder.WaiterPercent = existedOrder.OrderType == 0 ? waiterPercent : 0;
                existedOrder.WorkerCreatedPercent = workerCreateCahierPercent;
                existedOrder.WorkerClosedPercent = workerCloseCahierPercent;
            }

            // Outside the complete view, the client's delivery price is replaced by the stored
            // one, so later reads of the DTO see the stored price.
            if (!updateOrderDto.FromCompleteViewModel)
            {
                updateOrderDto.DeliverPrice = existedOrder.DeliverPrice;
            }

            // Example: the order sits on shift 5, the worker's active shift is 7, and the order is
            // completed now. The flag is then true, and the query below keeps it true only if
            // shift 5 has a Closed value other than DateTime.MinValue.
            var haveToSendVkOrder = existedOrder.WorkerShiftId > 0 && existedOrder.WorkerShiftId != activeShiftId &&
                                    updateOrderDto.InstantlyCompleteOrder;
            if (haveToSendVkOrder)
            {
                haveToSendVkOrder = await _dbContext.WorkerShifts
                    .AnyAsync(t => t.Id == existedOrder.WorkerShiftId.Value && t.Closed != DateTime.MinValue);
            }
            // Payments are copied before HandlePayments changes the tracked entities, so the
            // correction transaction can compare old and new amounts; the first cash one is copied
            // net of the change the order had.
            List<OrderPayment> oldOrderPayment = null;
            if (haveToSendVkOrder)
            {
                // Example: a cash payment of 1000 on an order with 200 change is copied as 800;
                // every other payment is copied unchanged. The cash one is picked by reference, so
                // a second cash payment is not reduced.
                oldOrderPayment = existedOrder.OrderPayments.Select(p => new OrderPayment
                {
                    Id = p.Id,
                    IsPrepay = p.IsPrepay,
                    OrderId = p.OrderId,
                    PaymentAmount = p.PaymentAmount - (p == existedOrder.OrderPayments.FirstOrDefault(t => t.PaymentMethod.Type == PaymentType.Cash) ? existedOrder.Change : 0),
                    PaymentMethodId = p.PaymentMethodId
                }).ToList();
            }

            // The service-percent flag is only queried for orders that have a service, and it
            // stays false otherwise.
            var useServicePercent = false;
            if (existedOrder.HasService)
            {
                useServicePercent = await _dbContext.DoOrderServiceItemUseServicePercent(existedOrder.Id);
            }
            var totalCalculationResult = updateOrderDto.CalculateTotals(useServicePercent);
                
            // The stored order type replaces whatever the DTO carried, for any code that reads the
            // DTO after this point.
            updateOrderDto.OrderType = existedOrder.OrderType;
            // Must run before HandlePayments and the totals writes. On failure it returns before
            // SaveChangesAsync, so nothing from this call is committed.
            var updateOrderItemResult = await UpdateOrderItem(updateOrderDto, terminalData?.DeviceType == TerminalDeviceType.Mobile);
            if(!updateOrderItemResult.IsSuccess) return ResultWithError<UpdatedOrderResponse, CreatedOrUpdatedErrorResult>.CreateFail(updateOrderItemResult.ErrorCode, updateOrderItemResult.Message);
            var updateOrderItemResponse = updateOrderItemResult.Value;
            // Runs after oldOrderPayment was copied, so the copy still holds the amounts from
            // before this edit.
            HandlePayments(updateOrderDto, existedOrder);
            if (updateOrderItemResponse.CollectionContainsAnyItems)
            {
                existedOrder.ChequePrinted = false;
            }

            existedOrder.ItemTotal = totalCalculationResult.ItemTotal;
            existedOrder.Total = totalCalculationResult.Total;
            existedOrder.ServicePercentage = updateOrderDto.ServicePercentage;
            existedOrder.TotalDiscount = totalCalculationResult.TotalDiscount;
            existedOrder.Comment = updateOrderDto.CommentToCheque;
            existedOrder.DeliveryPriceIncluded = updateOrderDto.DeliveryPriceIncluded;
            // A null, zero or negative group id is stored as null.
            existedOrder.ProductGroupId = updateOrderDto.ProductGroupId is > 0 ? updateOrderDto.ProductGroupId : null;
            existedOrder.ServiceItemCost = updateOrderDto.ServiceItemCost;
            existedOrder.DiscountAmount = updateOrderDto.DiscountAmount;
            existedOrder.DiscountPercent = updateOrderDto.DiscountPercent;
            // Without an applied version in the request, the stored version is advanced by 10,
            // e.g. 30 becomes 40.
            existedOrder.LastAppliedVersion = updateOrderDto.AppliedVersion ?? (existedOrder.LastAppliedVersion + 10);
            // Customer, delivery, change and loyalty discount are written only from the complete
            // view; other callers leave the stored values in place.
            if (updateOrderDto.FromCompleteViewModel)
            {
                existedOrder.CustomerAddressId = customerAndAddress.CustomerAddressId;
                existedOrder.CustomerId = customerAndAddress.CustomerId;
                existedOrder.DeliverPrice = updateOrderDto.DeliverPrice;
                existedOrder.ToTheDoor = updateOrderDto.ToTheDoor;
                existedOrder.Change = updateOrderDto.Change;
                existedOrder.LoyaltyDiscount = updateOrderDto.LoyaltyDiscount;
            }

            // Only a non-completing update gets the service-adjusted total. An instant completion
            // keeps the Total from CalculateTotals written above.
            if (!updateOrderDto.InstantlyCompleteOrder)
            {
                existedOrder.Total = OrderExtensions.CalculateTotalIfServiceItemExist(totalCalculationResult.Total,
                    existedOrder.ServicePercentage, totalCalculationResult.ServiceCost, useServicePercent);
            }

            // activeShiftId is set here because the flag requires InstantlyCompleteOrder, which
            // assigned it. WorkerShiftId is set because the flag also required it to be above 0.
            if (haveToSendVkOrder)
            {
                await _paymentTransactionService.CreateOrderCorrectionTransactionAsync(
                    existedOrder,
                    oldOrderPayment,
                    updateOrderDto.WorkerId,
                    activeShiftId!.Value,
                    existedOrder.WorkerShiftId!.Value);
            }
            existedOrder.AddKitchenComment(updateOrderDto.CommentToKitchen);
            // One save commits item inserts, updates and deletions, removed-item records, payment
            // changes and order fields together.
            try
            {
                await _dbContext.SaveChangesAsync();
            }
            catch (DbUpdateConcurrencyException ex)
            {
                // Only the first conflicting entry decides the error: an OrderItem gives the
                // item-specific code, and any other entity gives the common one.
                foreach (var entry in ex.Entries)
                {
                    if (entry.Entity is OrderItem)
                    {
                        return ResultWithError<UpdatedOrderResponse, CreatedOrUpdatedErrorResult>.CreateFail(
                            Constants.ConcurrencyConflict_OrderItem);
                    }

                    return ResultWithError<UpdatedOrderResponse, CreatedOrUpdatedErrorResult>.CreateFail(
                        Constants.ConcurrencyConflict_Common);
                }
            }

            // New items are passed with their counts and removed records with their removed
            // counts, as two separate lists. The whole step is skipped when SkipStopListChecking
            // is set.
            if (!updateOrderDto.SkipStopListChecking)
            {
                var reserveProductResult =
                    await _warehouseStockService.ReserveProductsAsync(
                        updateOrderItemResponse.NewOrderItems.Select(t => new StockModel(t.ProductId, t.Count)),
                        updateOrderItemResponse.RemovedOrderItems.Select(t => new StockModel(t.ProductId, t.Count)),
                        false);
                if (!reserveProductResult.Success)
                {
                    // Each out-of-stock product is reported with its id, name and remaining
                    // quantity.
                    var outStockProducts = reserveProductResult.OutStockProducts
                        .Select(t => new StockErrorItem(t.ProductId, t.ProductName, t.Remainder));
                    return ResultWithError<UpdatedOrderResponse, CreatedOrUpdatedErrorResult>.CreateFail(Constants.InsufficientProductStock, null, CreatedOrUpdatedErrorResult.StockFailed(outStockProducts));
                }
            }

            // Item comments are taken from the request's item list, not from the stored rows.
            var orderItemContainer = ToOrderItemContainer(updateOrderItemResponse, updateOrderDto.OrderItems);
            var worker = await _dbContext.Workers.FindAsync(updateOrderDto.WorkerId);

            var workerFromOrder = await _dbContext.Workers.FindAsync(existedOrder.WorkerCreateId);

            // A table and its hall title are fetched only for order type 0; every other type
            // reports a null table.
            var table = existedOrder.OrderType != 0 ? null : await _dbContext.Tables
                .Select(
                    t => new
                    {
                        TableTitle = t.Title,
                        TableId = t.Id,
                        HallTitle = t.Hall.Title
                    }).FirstOrDefaultAsync(t => t.TableId == existedOrder.TableModelId);
            // Payment data is built from the tracked collection after HandlePayments, so it shows
            // the edited payments.
            var payments = await _dbContext.ToPaymentData(existedOrder.OrderPayments);
            // Removed items are left out of this list; they appear only in the container.
            var orderItems = orderItemContainer.NewCreatedOrderItems.Concat(orderItemContainer.UpdatedOrderItems);
            var preOrderPrepayments = await GetPreOrderPrepayments(existedOrder.Id);
            var customerBonusCard = await _dbContext.Customers.FindAsync(existedOrder.CustomerId);
            // This query hits the database after the save, so it reflects the saved payments.
            var hasFiscalPayment = await _dbContext.OrderPayments.AnyAsync(t => t.PaymentMethod.IsFiscal && t.OrderId == existedOrder.Id);

            return ResultWithError<UpdatedOrderResponse, CreatedOrUpdatedErrorResult>.CreateSuccess(new UpdatedOrderResponse(
                existedOrder.Id,
                existedOrder.TableModelId,
                existedOrder.WorkerCreateId,
                existedOrder.CustomerId,
                customerBonusCard?.PhoneNumber,
                existedOrder.Total,
                existedOrder.ItemTotal,
                existedOrder.TotalDiscount,
                existedOrder.DeliverPrice,
                existedOrder.ServicePercentage,
                existedOrder.Created,
                existedOrder.Closed,
                existedOrder.OrderType,
                existedOrder.OrderNumber,
                workerFromOrder?.Name,
                table?.TableTitle,
                table?.HallTitle,
                updateOrderDto.CommentToKitchen,
                existedOrder.ToTheDoor,
                hasFiscalPayment,
                existedOrder.IsUnioned,
                existedOrder.UnionedTablesIdList,
                existedOrder.ExternalPaymentStatus,
                existedOrder.OrderStatus,
                existedOrder.LastAppliedVersion,
                existedOrder.HasService,
                orderItems,
                payments,
                preOrderPrepayments)
                {
                    OrderItemContainer = orderItemContainer, WorkerUpdatedName = worker?.Name,
                    LoyaltyDiscount = existedOrder.LoyaltyDiscount
                });
        }

        /// <summary>
        /// Matches the request's items against the stored rows. An OrderItemId of 0 creates an
        /// item. A known id updates the row when its count, price or labels differ, or when the
        /// order is completing. A stored row the request no longer lists is removed in full. Every
        /// removed quantity becomes RemovedOrderItem records, which are added to the context but
        /// not saved here.
        /// </summary>
        private async Task<Result<UpdatedOrderItemData>> UpdateOrderItem(IOrderUpdateDto updateOrderDto, bool updateFromMobile)
        {
            var newCreatedOrderItems = new List<OrderItem>();
            var updatedOrderItems = new List<OrderItem>();
            var removedOrderItems = new List<RemovedOrderItem>();
            // Rows are read untracked, so a changed row is re-attached with Update. Remove and
            // RemoveRange attach the others for deletion.
            var storedInDbOrderItems = await _dbContext.OrderItems.AsNoTracking().Where(f => f.OrderId == updateOrderDto.OrderId).ToListAsync();
            // New items without a group go into the highest stored group, e.g. groups 1, 2 and 3
            // give 3. An order with no stored items uses 1.
            var maxOrderNumber = storedInDbOrderItems.Select(t => t.GroupNumber).DefaultIfEmpty(1).Max();
            // Products of stored items are included too, so removed rows also find their product
            // when FromOrderItem indexes this dictionary.
            var productsIdList =  updateOrderDto.OrderItems.Select(t => t.ProductId)
                .Concat(storedInDbOrderItems.Select(t => t.ProductId)).ToHashSet();
            var products = await _dbContext.Products
                .Where(t => productsIdList.Contains(t.Id))
                .Select(t => new ProductSelectDto
                (
                    t.Id,
                    t.Title,
                    t.PrintProductPropertyItem,
                    t.IsCombo, t.ProductComboItems.Select(c => new ComboIdAndCount(c.ComboItemId, c.Count))
                )).ToDictionaryAsync(t => t.Id);

            var removedPositionsList = updateOrderDto.RemovedPositions?.ToList() ?? new List<RemovedOrderItemDto>();
            // Only positive, distinct reason ids are queried, and only each reason's id and stock
            // write-off flag are loaded.
            var reasonsIdList = removedPositionsList.Where(t => t.ReasonId > 0).Select(t => t.ReasonId!.Value).Distinct().ToList();
            Dictionary<int,CancelReason> reasons = reasonsIdList.Any()
                ? await _dbContext.CancelReasons
                    .Where(t => reasonsIdList.Contains(t.Id))
                    .Select(t => new CancelReason {Id = t.Id, ShouldWriteOffStock = t.ShouldWriteOffStock })
                    .ToDictionaryAsync(t => t.Id)
                : new();

            // Collects the new items and every stored item the request still lists, changed or
            // not. Its only use is setting self price and recipe snapshot on instant completion.
            var iee = new List<OrderItem>();
            
            // One timestamp is shared by every item created and every removal recorded in this
            // call.
            var date = DateTime.Now;
            foreach (var orderItemDto in updateOrderDto.OrderItems)
            {
                // An unknown product throws instead of returning a fail result, so the exception
                // leaves UpdateOrder.
                if (!products.TryGetValue(orderItemDto.ProductId, out var product))
                {
                    throw new ArgumentException($"Product with id {orderItemDto.ProductId} not found");
                }

                // A non-zero id not found among stored rows is neither created nor updated.
                // Matched rows are taken out of the list, so a repeated id is handled only once
                // and the rows left after the loop are the ones to delete.
                var itemStoredInDb = storedInDbOrderItems.FirstOrDefault(x => x.Id == orderItemDto.OrderItemId);
                if (orderItemDto.OrderItemId == 0)
                {
                    var newOrderitem = new OrderItem()
                    {
                        OrderId = updateOrderDto.OrderId,
                        WorkerId = updateOrderDto.WorkerId,
                        Count = Math.Round(orderItemDto.Count, 4),
                        Created = date,
                        GroupNumber = orderItemDto.GroupNumber == 0 ? maxOrderNumber : orderItemDto.GroupNumber,
                        IsTakeAway = orderItemDto.IsTakeAway,
                        Labels = orderItemDto.GetLabels() ?? Array.Empty<string>(),
                        Price = orderItemDto.Price,
                        ProductId = orderItemDto.ProductId,
                        Total = orderItemDto.Price * orderItemDto.Count,
                        UseInServicePercentage = !orderItemDto.IsTakeAway && orderItemDto.UseInServicePercentage,
                        GuestIdentity = orderItemDto.GuestIdentity,
                        Comment = orderItemDto.Comment,
                        IsCombo = product.IsCombo,
                        OrderComboItems = product.ComboItems.Select(t => OrderComboItem.Create(t.Count, t.ComboId)).ToList()
                    };
                    iee.Add(newOrderitem);
                    newCreatedOrderItems.Add(newOrderitem);
                }
                else if (itemStoredInDb != null)
                {
                    storedInDbOrderItems.Remove(itemStoredInDb);
                    iee.Add(itemStoredInDb);
		            // Null stored labels are treated as empty, and labels are compared in sorted
		            // order, so ["b","a"] equals ["a","b"].
		            itemStoredInDb.Labels ??= Array.Empty<string>();
                    var orderItemLabelsFromDto = orderItemDto.GetLabels().OrderBy(t => t).ToArray();
		            var labelsIsequaled = itemStoredInDb.Labels.OrderBy(t => t).SequenceEqual(orderItemLabelsFromDto);
                    // An instant completion takes this branch even for unchanged rows, so each
                    // kept row gets its price and total rewritten.
                    if (itemStoredInDb.Count != orderItemDto.Count ||
                        itemStoredInDb.Price != orderItemDto.Price ||
                        !labelsIsequaled || updateOrderDto.InstantlyCompleteOrder)
                    {
                        // The row version is checked only when the request sends one; a mismatch
                        // returns the item conflict code.
                        if (orderItemDto.RowVersion != null)
                        {
                            if (!itemStoredInDb.Version.Equals(orderItemDto.RowVersion)) return  Result<UpdatedOrderItemData>.CreateFail(Constants.ConcurrencyConflict_OrderItem);
                        }
                        // A row's count can only stay the same or drop here; a larger count
                        // throws.
                        if (orderItemDto.Count > itemStoredInDb.Count)
                        {
                            throw new ArgumentException($"Coming orderItem count more than storedIn db coming {orderItemDto.Count} stored {itemStoredInDb.Count}");
                        }
                        // Example: 5 stored and 3 requested gives 2 removed.
                        var removedCount = itemStoredInDb.Count - orderItemDto.Count;
                        // A count of 0 records the whole stored count as removed and deletes the
                        // row.
                        if (orderItemDto.Count == 0)
                        {
                            var splitResult = SplitRemovedOrderItemByReasons(
                                itemStoredInDb, 
                                itemStoredInDb.Count, 
                                updateOrderDto.WorkerId, 
                                date, 
                                removedPositionsList,
                                reasons);
                            removedOrderItems.AddRange(splitResult);
                            _dbContext.OrderItems.Remove(itemStoredInDb);
                        }
                        else
                        {
                            // Nothing is recorded when only price or labels changed, or when the
                            // row is unchanged during completion.
                            if (removedCount > 0)
                            {
                                var splitResult = SplitRemovedOrderItemByReasons(
                                    itemStoredInDb, 
                                    removedCount, 
                                    updateOrderDto.WorkerId, 
                                    date, 
                                    removedPositionsList,
                                    reasons);
                                removedOrderItems.AddRange(splitResult);
                            }

                            if (!updateFromMobile)
                            {
                                //mobile does not handle labels
                                itemStoredInDb.Labels = orderItemDto.GetLabels();
                            }
                            itemStoredInDb.Count = orderItemDto.Count;
                            // Total is recomputed from the request's price and count.
                            itemStoredInDb.Total = orderItemDto.Price * orderItemDto.Count;
                            itemStoredInDb.Price = orderItemDto.Price;
                            _dbContext.Update(itemStoredInDb);
                            updatedOrderItems.Add(itemStoredInDb);
                        }
                    }
                }

            }
            // New items are added after the loop so that only the finished objects are attached.
            _dbContext.OrderItems.AddRange(newCreatedOrderItems);
            if (updateOrderDto.InstantlyCompleteOrder)
            {
                await _dbContext.SetOrderItemsSelfPriceAndRecipeSnapshotId(iee);
            }
            // Stored rows the request left out are removed with their full count, split over any
            // matching removal reasons.
            foreach (var oi in storedInDbOrderItems)
            {
                var splitResult = SplitRemovedOrderItemByReasons(
                    oi,
                    oi.Count,
                    updateOrderDto.WorkerId, 
                    date,
                    removedPositionsList,
                    reasons);
                removedOrderItems.AddRange(splitResult);
            }
            _dbContext.RemoveRange(storedInDbOrderItems);
            // FindAsync returns the instance already tracked by UpdateOrder, so the type and
            // customer id are the in-memory values.
            var order = await _dbContext.Orders.FindAsync(updateOrderDto.OrderId);
            // The phone stays empty without a customer, and becomes null if the customer id points
            // at no row.
            var customerPhone = string.Empty;
            if(order.CustomerId != null)
            {
                var customer = await _dbContext.Customers.FindAsync(order.CustomerId);
                customerPhone = customer?.PhoneNumber;
            }
            // Worker percentages are set only for newly created items.
            await _dbContext.HandleOrderItemsWorkerPercent(newCreatedOrderItems, order.OrderType, customerPhone);
            // Zero-count records, e.g. from a stored row with count 0, are dropped before being
            // added.
            removedOrderItems = removedOrderItems.Where(t => t.Count > 0).ToList();
            _dbContext.RemovedOrderItems.AddRange(removedOrderItems);
            return Result<UpdatedOrderItemData>.CreateSuccess(new UpdatedOrderItemData(newCreatedOrderItems,
                updatedOrderItems, removedOrderItems, products));
        }

        /// <summary>
        /// Spreads a removed quantity over the request's removal positions that match the item's
        /// takeaway flag, guest, product and price. Positions are used in request order, and each
        /// one's count is reduced, so a position shared by several rows is not reused. Example: 5
        /// removed against positions of 2 with reason A and 2 with reason B gives records of 2 (A),
        /// 2 (B) and 1 with no reason.
        /// </summary>
        private List<RemovedOrderItem> SplitRemovedOrderItemByReasons(
            OrderItem orderItem, 
            decimal totalRemovedCount, 
            int? workerId, 
            DateTime date,
            List<RemovedOrderItemDto> removedPositions,
            Dictionary<int,CancelReason> reasons)
        {
            var list = new List<RemovedOrderItem>();
            var removedOrderItems = removedPositions
                .Where(t => t.IsTakeAway == orderItem.IsTakeAway &&
                            t.GuestIdentity == orderItem.GuestIdentity &&
                            t.ProductId == orderItem.ProductId && 
                            t.Price == orderItem.Price && 
                            t.Count > 0)
                .ToList();

            // With no matching position, the whole quantity becomes a single record with no
            // reason.
            if (!removedOrderItems.Any())
            {
                var removedOrderItem = RemovedOrderItem.FromOrderItem(orderItem, workerId, date);
                removedOrderItem.Count = totalRemovedCount;
                removedOrderItem.Total = removedOrderItem.Price * removedOrderItem.Count;
                list.Add(removedOrderItem);
                return list;
            }
            var countLeft = totalRemovedCount;
            foreach (var removeFromRequest in removedOrderItems)
            {
                if(countLeft <= 0)
                    break;
                var splitOrderItemCount = Math.Min(removeFromRequest.Count, countLeft);

                var removedOrderItem = RemovedOrderItem.FromOrderItem(orderItem, workerId, date);
                removedOrderItem.Count = splitOrderItemCount;
                removedOrderItem.Total = removedOrderItem.Price * removedOrderItem.Count;
                // A reason is attached only if its id is positive and was loaded. Otherwise the
                // record still counts toward the quantity but carries no reason.
                if (removeFromRequest.ReasonId is > 0 && reasons.TryGetValue(removeFromRequest.ReasonId.Value, out var reason))
                {
                    removedOrderItem.SetReason(removeFromRequest.ReasonId.Value, reason.ShouldWriteOffStock, removeFromRequest.Comment);
                }

                list.Add(removedOrderItem);
                countLeft -= splitOrderItemCount;
                // This mutates the request's removal entry, so later calls for other rows see only
                // what is left of it.
                removeFromRequest.Count -= splitOrderItemCount;
            }

            if (countLeft > 0)
            {
                var removedOrderItem = RemovedOrderItem.FromOrderItem(orderItem, workerId, date);
                removedOrderItem.Count = countLeft;
                removedOrderItem.Total = removedOrderItem.Price * removedOrderItem.Count;
                list.Add(removedOrderItem);
            }

            return list;
        }
        /// <summary>
        /// Applies the request's payments to the tracked collection. An entry with a positive id
        /// that matches updates that payment's amount and method. Any other entry creates a new
        /// payment.
        /// </summary>
        private void HandlePayments(IOrderUpdateDto updateOrderDto, Order order)
        {
            // Null lists are replaced on the DTO itself, so later readers of the DTO also see
            // empty lists.
            updateOrderDto.OrderPayments ??= new List<PaymentOrderDto>();
            updateOrderDto.CanceledPaymentsIdList ??= new List<int>();
            foreach (var payment in updateOrderDto.OrderPayments)
            {
                var p = order.OrderPayments.FirstOrDefault(t => t.Id == payment.Id && payment.Id > 0);
                if (p == null)
                {
                    p = new OrderPayment();
                    order.OrderPayments.Add(p);
                }
                //isPrepay in db must stay the same
                p.PaymentAmount = payment.PaymentAmount;
                p.PaymentMethodId = payment.PaymentMethodId;
            }

            // Cancellations run after updates, so a payment both updated and cancelled ends up
            // removed. Non-positive ids and ids not on the order are ignored.
            foreach (var id in updateOrderDto.CanceledPaymentsIdList.Where(i => i > 0))
            {
                var toRemove = order.OrderPayments.FirstOrDefault(t => t.Id == id);
                if (toRemove != null)
                {
                    order.OrderPayments.Remove(toRemove);
                }
            }
        }

        /// <summary>
        /// Returns an empty sequence when no preorder is linked to the order; otherwise the
        /// preorder prepayments are queried.
        /// </summary>
        private async Task<IEnumerable<PreOrderPrePaymentGetDto>> GetPreOrderPrepayments(int orderId)
        {
            return await _dbContext.PreOrders.FirstOrDefaultAsync(t => t.OrderId == orderId) == null
                ? Enumerable.Empty<PreOrderPrePaymentGetDto>()
                : await _dbContext.GetOrderPreorderPrepayments(orderId);
        }

        /// <summary>
        /// Example: prepayments 300 plus request payments 1000 minus change 100 equals 1200, so a
        /// total of 1200 passes. A missing payment list counts as 0. Change is taken from the
        /// request only in the complete view, otherwise from the stored order.
        /// </summary>
        private async Task<bool> IsUpdedOrderPaymentsValid(IOrderUpdateDto orderDto, Order order)
        {
            if (orderDto.IsDebt || !orderDto.InstantlyCompleteOrder) return true;

            var change = orderDto.FromCompleteViewModel ? orderDto.Change : order.Change;
            var dtoPaymentAmount = orderDto.OrderPayments?.Sum(t => t.PaymentAmount) ?? 0;
            return (await _dbContext.GetPreOrderPrepaymentsAmountByOrderId(orderDto.OrderId) + dtoPaymentAmount) - change == orderDto.Total;
        }

        private OrderItemContainer ToOrderItemContainer(UpdatedOrderItemData updatedOrderItemData, IEnumerable<OrderitemDto> orderitemDtos)
        {
            // The three projections are lazy LINQ, so FromOrderItem runs when the container's
            // sequences are enumerated.
            var newOrderItems = updatedOrderItemData.NewOrderItems.Select(t => FromOrderItem(t, orderitemDtos, updatedOrderItemData.UsedProducts));
            var updatedOrderItems = updatedOrderItemData.UpdatedOrderItems.Select(t => FromOrderItem(t, orderitemDtos, updatedOrderItemData.UsedProducts));
            var removedOrderItems = updatedOrderItemData.RemovedOrderItems.Select(t => FromOrderItem(t, orderitemDtos, updatedOrderItemData.UsedProducts));
            return OrderItemContainer.Create(newOrderItems, updatedOrderItems, removedOrderItems);
        }

        /// <summary>
        /// The product lookup uses the indexer, which throws for an id not in the dictionary.
        /// UpdateOrderItem loaded both the requested and the stored products for this reason.
        /// </summary>
        private IAmOrderItem FromOrderItem(OrderItemBase orderItem, IEnumerable<OrderitemDto> orderitemDtos, Dictionary<int,ProductSelectDto> usedProducts)
        {
            var usedProduct = usedProducts[orderItem.ProductId];
            // The comment is matched by takeaway flag, product and guest rather than by item id.
            // Several items of the same product and guest therefore all get the first non-blank
            // comment.
            var comment = orderitemDtos.FirstOrDefault(f => f.IsTakeAway == orderItem.IsTakeAway && f.ProductId == orderItem.ProductId && f.GuestIdentity == orderItem.GuestIdentity && !string.IsNullOrWhiteSpace(f.Comment))?.Comment;
            return  orderItem.FromOrderItem(usedProduct.Name, usedProduct.PrintProductPropertyItem, comment);
        }
    }
}
