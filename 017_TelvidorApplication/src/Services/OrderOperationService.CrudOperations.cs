using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Models.Common;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Mapster;
using Microsoft.EntityFrameworkCore;

namespace Telvidor.Application.Services
{
    public partial class OrderOperationService
    {
        public Task<IEnumerable<PaymentOrderDto>> HandlePrepayments(OrderPrepaymentRequest orderPrepaymentRequest) =>
            HandlePayments(orderPrepaymentRequest, true);

        /// <summary>
        /// The same upsert and delete as prepayments, for the payments that settle the order.
        /// </summary>
        public async Task<Result> HandleOrderPayments(OrderPrepaymentRequest orderPaymentRequest)
        {
            await HandlePayments(orderPaymentRequest, false);
            return Result.Success;
        }

        private async Task<IEnumerable<PaymentOrderDto>> HandlePayments(OrderPrepaymentRequest orderPrepaymentRequest, bool isPrepay)
        {
            foreach (var payment in orderPrepaymentRequest.Prepayments)
            {
                // An entry with no id and no positive amount is dropped, so zero or negative new
                // prepayments are never created; an existing row (id other than 0) is still
                // updated even to zero or less.
                if (payment.Id == 0 && payment.PaymentAmount <= 0)
                    continue;

                // The lookup also filters by order id, so an id that belongs to another order does
                // not match and a new row is created instead of changing the other order's
                // payment.
                var orderPayment = await _dbContext.OrderPayments
                    .FirstOrDefaultAsync(t => t.Id == payment.Id && t.OrderId == orderPrepaymentRequest.OrderId);

                if (orderPayment == null)
                    orderPayment = new OrderPayment();

                orderPayment.IsPrepay = isPrepay;
                orderPayment.PaymentAmount = payment.PaymentAmount;
                orderPayment.OrderId = orderPrepaymentRequest.OrderId;
                orderPayment.PaymentMethodId = payment.PaymentMethodId;

                // Only new entities need Add; found rows are already tracked and their changes are
                // saved by the single SaveChangesAsync below.
                if (orderPayment.Id == 0)
                {
                    _dbContext.OrderPayments.Add(orderPayment);
                }
            }

            // Deletions run after the upserts, so an id sent in both lists is changed and then
            // removed in the same save.
            foreach (var id in orderPrepaymentRequest.DeletedPrepaymentsListId)
            {
                var orderPayment = await _dbContext.OrderPayments
                    .FirstOrDefaultAsync(t => t.Id == id && t.OrderId == orderPrepaymentRequest.OrderId);

                // Ids that are unknown or belong to another order are skipped silently.
                if (orderPayment != null)
                {
                    _dbContext.OrderPayments.Remove(orderPayment);
                }
            }

            await _dbContext.SaveChangesAsync();

            // The whole payment list of the order is returned after saving, including postpayments
            // and rows the request did not touch.
            var payments = await _dbContext.OrderPayments
                .Where(t => t.OrderId == orderPrepaymentRequest.OrderId)
                .Select(payment => new PaymentOrderDto(
                    payment.Id,
                    payment.OrderId,
                    payment.IsPrepay,
                    payment.PaymentMethod.Type,
                    payment.PaymentAmount,
                    payment.PaymentMethodId,
                    payment.PaymentMethod.Title,
                    payment.PaymentMethod.GuidId
                ))
                .ToListAsync();

            return payments;
        }

#if false // another version of the guest move (hall configuration, kitchen printer, print packer, discount provider of another program); nothing calls it, the contract method is served by OrderOperationService.GuestMove.cs
        /// <summary>
        /// Moves the dishes of one guest (GuestId) or of several guests (GuestIds) from the source
        /// order to an existing order, to the first live order on the table, or to a newly created
        /// order. The kitchen printer is told before the order service does the move.
        /// </summary>
        public async Task<Result<MovingGuestItemsResult>> MoveGuestToAnotherTable(
            MoveGuestToAnotherTableRequest moveGuestToExistingOrderRequest)
        {
            // The source order is loaded without tracking, so the changes made to it here are not
            // saved through this context.
            var fromOrder = _dbContext.Orders
                            .Include(t => t.OrderItems).ThenInclude(t => t.Nomenclature)
                            .Include(t => t.OrderItems).ThenInclude(t => t.OrderItemModifiers)
                            .Include(t => t.OrderItems).ThenInclude(t => t.Discounts)
                            .Include(t => t.OrderItems).ThenInclude(t => t.Worker)

                            .Include(t => t.OrderItemModifiers).ThenInclude(t => t.Modifier)
                            .Include(t => t.OrderItemModifiers).ThenInclude(t => t.Discounts)

                            .Include(t => t.OrderPayments).ThenInclude(t => t.PaymentMethod)

                            .Include(t => t.Table)
                            .Include(t => t.Discounts)
                            .SingleAsNoTracking(t => t.Id == moveGuestToExistingOrderRequest.FromOrderId);

            var targetTableOrder = await _tablesService.GetTableOrderData(moveGuestToExistingOrderRequest.ToTableId);

            var targetOrderTo = await targetTableOrder.Orders.AsyncFirstOrDefault(t => t.Id == moveGuestToExistingOrderRequest.ToOrderId);

            Order toOrder = null;
            // When no order id on the target table matches, the request either makes a new order
            // or, with merging on, falls back to the first non-deleted order on the table.
            if (targetOrderTo == null)
            {
                // A new order is made when merging is off or the table has only deleted orders;
                // otherwise the guest joins the existing order.
                if (!_hallConfiguration.MergeOrdersOnTable() ||
                    !targetTableOrder.Orders.Any(order => order.OrderState != OrderState.Deleted))
                {
                    var createTableOrderRequest = new CreateOrUpdateOrderDto()
                    {
                        Type = fromOrder.RefillType,
                        WorkerId = moveGuestToExistingOrderRequest.WorkerId,
                        TableId = moveGuestToExistingOrderRequest.ToTableId,
                        OrderCloseDateTime = null,
                        OrderDate = DateTime.Now,
                        OrderState = OrderState.WaitingForCooking,
                        VisitorsCount = targetTableOrder.Orders.FirstOrDefault()?.VisitorsCount, // копируем количество визитеров с первого заказа который принадлежит этому столу
                        Discounts = new []
                        {
                            new CreateDiscountToOrderDto
                            {
                                // The new order starts with the discount from the request, not
                                // with the source order's discount.
                                DiscountId = moveGuestToExistingOrderRequest.DiscountId,
                                ManualPercent = moveGuestToExistingOrderRequest.ManualPercent
                            }
                        },
                        UpdatedOrderId = null
                    };

                    var createdOrUpdatedOrderResponse = await _tablesService.NewCreateOrder(createTableOrderRequest);
                    var isOk = createdOrUpdatedOrderResponse.IsOk();
                    if (!isOk)
                        return Result.Failed<MovingGuestItemsResult>(
                            $"Нельзя пересадить гостя\n({createdOrUpdatedOrderResponse.Value.Error.Message})");

                    targetOrderTo = createdOrUpdatedOrderResponse.Value.CreateOrUpdateResult.SourceEntity.Adapt<OrderMin>();
                    // The table data is read again so that Orders, Payment and Total include the
                    // order just created.
                    targetTableOrder = await _tablesService.GetTableOrderData(moveGuestToExistingOrderRequest.ToTableId);
                }
                else
                {
                    toOrder = targetTableOrder.Orders.First(order => order.OrderState != OrderState.Deleted);
                }
            }

            // A GuestId of null or 0 means the GuestIds list is used instead of a single guest.
            var (guestOrderItemIds, remainingOrderItemIds) = moveGuestToExistingOrderRequest.GuestId.HasValue &&
                                                moveGuestToExistingOrderRequest.GuestId != 0
                ? _printOrderItemPacker.SplitOrderByGuestId(fromOrder.OrderItems,
                    moveGuestToExistingOrderRequest.GuestId.Value)
                : _printOrderItemPacker.SplitOrderByGuestsIds(fromOrder.OrderItems,
                    moveGuestToExistingOrderRequest.GuestIds);

            var fromOrderTotal = fromOrder.OrderTotal.FromDbVersion(_serializer, _mapper);

            // The first split takes the guests' share of the source total and discount; the second
            // runs that share through the same split again to get the amounts for the target side.
            var diffDiscount = moveGuestToExistingOrderRequest.GuestId > 0
                ? _discountProvider.DivideDiscount(fromOrderTotal, (int)moveGuestToExistingOrderRequest.GuestId)
                : _discountProvider.DivideDiscount(fromOrderTotal, new List<int>(moveGuestToExistingOrderRequest.GuestIds));

            var excludeTotal = new TotalDto
            {
                OrderItemsTotalCost = diffDiscount.total.OrderItemsTotalCost,
                Discounts = new []
                {
                    new DiscountAmountDto
                    {
                        DiscountAmount = diffDiscount.newDiscount.TotalDiscount
                    }
                }
            };

            var totalForGuests = moveGuestToExistingOrderRequest.GuestId.HasValue &&
                                 moveGuestToExistingOrderRequest.GuestId != 0
                ? _discountProvider.DivideDiscount(excludeTotal, (int)moveGuestToExistingOrderRequest.GuestId)
                : _discountProvider.DivideDiscount(excludeTotal,
                    new List<int>(moveGuestToExistingOrderRequest.GuestIds));

            // Items are grouped for printing unless they go into an existing order with merging
            // on; in that case they are passed ungrouped below and this list stays empty.
            var groupedOrderItems = toOrder == null
                ? fromOrder.OrderItems
                    .Where(t => guestOrderItemIds.Contains(t.Id))
                    .Select(_orderItemMapper.MapOrderItem)
                    .OrderedForKitchenPrinter(_hallConfiguration).GroupOrderItems(_hallConfiguration).ToList()
                : _hallConfiguration.MergeOrdersOnTable()
                    ? new List<IAmOrderItem>()
                    : fromOrder.OrderItems
                        .Where(t => guestOrderItemIds.Contains(t.Id))
                        .Select(_orderItemMapper.MapOrderItem)
                        .OrderedForKitchenPrinter(_hallConfiguration).GroupOrderItems(_hallConfiguration);

            var ungroupedOrderItems = toOrder == null
                ? new List<IAmOrderItem>()
                : _hallConfiguration.MergeOrdersOnTable()
                    ? fromOrder.OrderItems
                        .Where(t => guestOrderItemIds.Contains(t.Id))
                        .Select(_orderItemMapper.MapOrderItem)
                        .OrderedForKitchenPrinter(_hallConfiguration)
                    : new List<IAmOrderItem>();

            // This placeholder stays in the print header when a table id is not found.
            var tableToName = "Стол №?";
            var tableFromName = "Стол №?";

            if (await _dbContext.Tables.FirstOrDefaultAsyncOrDefault(t => t.Id == moveGuestToExistingOrderRequest.ToTableId) is
                Table table)
                tableToName = $"Стол №{table.IntegrationCode}";

            if (await _dbContext.Tables.FirstOrDefaultAsyncOrDefault(t => t.Id == moveGuestToExistingOrderRequest.FromTableId) is
                Table table1)
                tableFromName = $"Стол №{table1.IntegrationCode}";

            var computedPayMethodsFrom = fromOrder.OrderPayments.CrystalComputeOrder(fromOrderTotal.Total);
            var computedPayMethodsTo = targetOrderTo != null
                ? targetTableOrder.Payment.CrystalComputeOrder(targetTableOrder.Total)
                : new ConcurrentDictionary<int, decimal>();

            // For each payment method present in both orders, the move is refused if one order has
            // a positive amount for it and the other does not.
            if (computedPayMethodsTo.Any())
            {
                if (computedPayMethodsFrom.Any(keyValuePair =>
                    computedPayMethodsTo.ContainsKey(keyValuePair.Key) &&
                    keyValuePair.Value > 0 != computedPayMethodsTo[keyValuePair.Key] > 0))
                {
                    return Result.Failed<MovingGuestItemsResult>(
                        $"Нельзя пересадить гостя, способы оплаты блюд не совпадают");
                }
            }

            // When the guest joins the table's existing order, each source method must match that
            // order's "already gotten" flag.
            if (toOrder != null)
            {
                if (computedPayMethodsFrom.Any(keyValuePair => keyValuePair.Value > 0 != toOrder.OrderTotal.IsAlreadyGotten(keyValuePair.Key)))
                {
                    return Result.Failed<MovingGuestItemsResult>(
                        $"Нельзя пересадить гостя, способы оплаты блюд не совпадают");
                }
            }

            AdditionalDataForPaymentMove addedMoveDataFrom = null;
            AdditionalDataForPaymentMove addedMoveDataTo = null;

            // Only prepayments of the moved guests are carried over, and tips are left out. Both
            // sides use the same guest filter, and both stay null when the source order has no
            // payments.
            if (fromOrder.OrderPayments != null && fromOrder.OrderPayments.Any())
            {
                addedMoveDataFrom = new AdditionalDataForPaymentMove(
                    fromOrder.OrderPayments
                        .Where(t => (moveGuestToExistingOrderRequest.GuestId > 0
                            ? t.GuestId == moveGuestToExistingOrderRequest.GuestId.Value
                            : moveGuestToExistingOrderRequest.GuestIds.Contains((int) t.GuestId))
                                    && t.IsPrepay && getIsTipPayment(t) is false).Select(t => new OrderPaymentData(t.PaymentMethodId, t.PaymentAmount))
                        .ToList(),
                    diffDiscount.newDiscount.TotalDiscount, diffDiscount.total.Total);

                addedMoveDataTo = new AdditionalDataForPaymentMove(
                    targetTableOrder.Payment
                        .Where(t => (moveGuestToExistingOrderRequest.GuestId > 0
                            ? t.GuestId == moveGuestToExistingOrderRequest.GuestId.Value
                            : moveGuestToExistingOrderRequest.GuestIds.Contains((int) t.GuestId))
                                    && t.IsPrepay && getIsTipPayment(t) is false).Select(t => new OrderPaymentData(t.PaymentMethodId, t.PaymentAmount))
                        .ToList(),
                    totalForGuests.newDiscount.TotalDiscount, totalForGuests.total.Total);
            }

            var moveData = new UniteOrdersMover(_mapper).MovingGuest(
                new MovingToOlderOrderOperationRequest(
                    moveGuestToExistingOrderRequest.FromTableId,
                    moveGuestToExistingOrderRequest.ToTableId,
                    $"{tableFromName} - {tableToName}",
                    moveGuestToExistingOrderRequest.FromOrderId,
                    moveGuestToExistingOrderRequest.GuestId,
                    moveGuestToExistingOrderRequest.ToOrderId ?? toOrder?.Id,
                    moveGuestToExistingOrderRequest.IsInSameOrder,
                    moveGuestToExistingOrderRequest.WorkerId),
                new GroupItemsWithoutDiscounts(addedMoveDataFrom, addedMoveDataTo, groupedOrderItems, ungroupedOrderItems),
                fromOrder,
                targetOrderTo != null
                    ? targetTableOrder.Adapt<Telvidor.Application.Contract.Models.TableOrderData>()
                    : null,
                targetOrderTo?.Adapt<Telvidor.Application.Contract.Models.OrderMin>());
            // This text is the queue label, so each call gets a new label from the current time.
            var updateOrderNumber = "Таблица в очереди на печать: " + DateTime.Now;
            // With no target order, every item of the source order is queued, not only the moved
            // ones.
            _shortTermPrintingStore.AddToPrintingQueue(
                targetOrderTo is not null
                    ? moveData.OrderItemsToPrint.Select(t => t.Item1)
                    : fromOrder.OrderItems.Select(t => t.Adapt<PrintOrderItem>()), updateOrderNumber);
            _shortTermPrintingStore.AddToPrintingQueue(
                targetOrderTo is not null
                    ? moveData.OrderItemsToPrint.Select(t => t.Item1)
                    : fromOrder.OrderItems.Select(t => t.Adapt<PrintOrderItem>()), updateOrderNumber);
            // If printing fails, the database move is not attempted, and the result carries the
            // print error.
            var errorResult = Result.Wrap(await _kitchenPrinter.Print(moveData.OrderItemsToPrint));
            if (!errorResult.IsOk)
                return Result.Wrap(new MovingGuestItemsResult(moveData.FinalOrigin, moveData.FinalTarget, null, null, null), errorResult.Error, errorResult.Ok);

            var result = await _orderService.MoveGuestToOtherTable(moveGuestToExistingOrderRequest);
            // When the order service call fails, the print has already happened, so a success is
            // returned with a warning message.
            return result.Ok ? result : new Result<MovingGuestItemsResult>(new MovingGuestItemsResult(moveData.FinalOrigin, moveData.FinalTarget, null, null, null), "Успешно, но не перемещены блюда в БД Аликс Офиса!");
        }
#endif
    }
}
