using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Extensions;
using TelviDor.Shared.Responses;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Telvidor.Application.Services
{
    public partial class OrderOperationService : IOrderOperationService
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly RemovedOrderItemKDSReferenceStore _removedOrderItemKDSReferenceStore;
        private readonly ILogger<OrderOperationService> _logger;
        private readonly IShiftQueryService _shiftService;
        private readonly IIngredientConsumptionService _ingredientConsumptionService;
        private readonly IOrderNumberProvider _orderNumberProvider;
        private readonly ITableOrderService _tableOrderService;
        private readonly IProductService _productService;
        private readonly IOrderGetService _orderGetService;
        private readonly IOrderValidator _orderValidator;
        private readonly IOrderUpdateService _orderUpdateService;
        private readonly IOrderCreateService _orderCreateService;
        private readonly IPaymentTransactionService _paymentTransactionService;

        public OrderOperationService(
            TelviDorDbContext dbContext,
            RemovedOrderItemKDSReferenceStore removedOrderItemKDSReferenceStore,
            ILogger<OrderOperationService> logger,
            IShiftQueryService shiftService,
            IIngredientConsumptionService ingredientConsumptionService,
            IOrderNumberProvider orderNumberProvider,
            ITableOrderService tableOrderService,
            IProductService productService,
            IOrderGetService orderGetService,
            IOrderValidator orderValidator,
            IOrderUpdateService orderUpdateService,
            IOrderCreateService orderCreateService,
            IPaymentTransactionService paymentTransactionService
           )
        {
            _dbContext = dbContext;
            _removedOrderItemKDSReferenceStore = removedOrderItemKDSReferenceStore;
            _logger = logger;
            _shiftService = shiftService;
            _ingredientConsumptionService = ingredientConsumptionService;
            _orderNumberProvider = orderNumberProvider;
            _tableOrderService = tableOrderService;
            _productService = productService;
            _orderGetService = orderGetService;
            _orderValidator = orderValidator;
            _orderUpdateService = orderUpdateService;
            _orderCreateService = orderCreateService;
            _paymentTransactionService = paymentTransactionService;
        }

#if false // another version (payment sessions and baskets of another program); the contract method is served by OrderOperationService.CrudOperations.cs
        public async Task<IEnumerable<PaymentOrderDto>> HandlePrepayments(OrderPrepaymentRequest orderPrepaymentRequest)
        {
            // A zero or negative prepayment creates no transaction and returns the single default
            // prepayment entry instead.
            if (orderPrepaymentRequest.PrepaymentOrder.Sum > 0)
            {
                var trans = await _paymentTransactionService.CreateTransaction(new CreateTransactionRequest
                {
                    OrderIds = new[] { orderPrepaymentRequest.OrderId },
                    OrderPayments = new[] { orderPrepaymentRequest.PrepaymentOrder },
                    IsFirst = orderPrepaymentRequest.IsFirst,
                    IsSecondary = orderPrepaymentRequest.IsSecondary,
                    ShiftShortId = orderPrepaymentRequest.ShiftShortId,
                    PaymentSessionId = orderPrepaymentRequest.PaymentSessionId,
                    CanCreatePreAuthorizedTransaction = true,
                    BasketId = orderPrepaymentRequest.BasketId
                });

                return trans.PaymentOrders;

            }

            return new[]
            {
                PaymentOrderConstants.PrepaymentOrderDefault
            };
        }
#endif

        public async Task<ResultWithError<OrderSplittedByGuestsResult, CreatedOrUpdatedErrorResult>> SplitOrderBetweeenGuests(SplitOrderBetweenGuestsRequest splitOrderBetweenGuestsRequest, int workerId)
        {
            // Only Id and Permissions are projected, which is all the permission check needs.
            var worker = await _dbContext.Workers.Select(t => new Worker
            {
                Id = t.Id,
                Permissions = t.Permissions
            })
            .FirstOrDefaultAsync(f => f.Id == workerId);

            if (worker == null || !worker.HasPermission("Order.CanSplitOrderBetweenGuests"))
            {
                return ResultWithError<OrderSplittedByGuestsResult, CreatedOrUpdatedErrorResult>.CreateFail(Constants.WorkerDoesntHavePermission);
            }
            // The worker is stamped onto the update so that CreateOrUpdateIncomingOrder records
            // who performed the split.
            splitOrderBetweenGuestsRequest.UpdateOrderDto.WorkerId = workerId;
            var orderHandledResult = await CreateOrUpdateIncomingOrder(splitOrderBetweenGuestsRequest.UpdateOrderDto);
            if (!orderHandledResult.IsSuccess)
            {
                return ResultWithError<OrderSplittedByGuestsResult, CreatedOrUpdatedErrorResult>.CreateFail(orderHandledResult.ErrorCode, orderHandledResult.Message, orderHandledResult.ErrorData);
            }
            // The order is reloaded with its items and service item so that HasService and the
            // per-guest item lists can be read.
            var order = await _dbContext.Orders.Include(t => t.OrderItems).Include(f => f.ServiceItem).FirstOrDefaultAsync(t => t.Id == orderHandledResult.Value.OrderId);

            // Orders that came from a pre-order are rejected after the incoming order has already
            // been created or updated, so that write is not rolled back.
            if (await _dbContext.PreOrders.AnyAsync(t => t.OrderId == order.Id))
            {
                return ResultWithError<OrderSplittedByGuestsResult, CreatedOrUpdatedErrorResult>.CreateFail(TelviDor.Shared.Constants.OrderIsResultOfPreOrder);
            }
            if (order.HasService)
            {
                return ResultWithError<OrderSplittedByGuestsResult, CreatedOrUpdatedErrorResult>.CreateFail(TelviDor.Shared.Constants.CannotSplitOrderOrderHasService);
            }


            var guestsBeforeSplitting = order.OrderItems.Select(t => t.GuestIdentity).Distinct();
            int minGuestRank = -1;
            var interGuestIds = guestsBeforeSplitting.Intersect(splitOrderBetweenGuestsRequest.Guests);
            if (interGuestIds.Count() == guestsBeforeSplitting.Count())
            {
                minGuestRank = interGuestIds.Min(z => z);
                // When every pre-split guest is listed, the lowest-ranked guest is dropped from
                // the move set, so their items stay on the original order and it never ends up
                // empty. With guests 1, 2 and 3 all requested, only 2 and 3 move. With a single
                // guest, that guest is still moved.
                interGuestIds = interGuestIds.Count() > 1 ? interGuestIds.Where(t => t > minGuestRank) : interGuestIds;
            }
            // Materialized here so the deferred Intersect and Where are not re-evaluated inside
            // the loop while items are being removed.
            interGuestIds = interGuestIds.ToList();
            var orderItemsRemovedIdList = new List<int>();
            var newOrders = new List<IOrderResponse>();
            foreach (var guestRank in interGuestIds)
            {
                // This query is deferred, and it is enumerated three times below: by RemoveRange,
                // by the Id projection and by CreateOrderDto. The Id list must be taken before the
                // changes are saved, because items marked for deletion are dropped from the
                // tracked collection afterwards.
                var itemsRemoved = order.OrderItems.Where(t => t.GuestIdentity == guestRank);
                _dbContext.OrderItems.RemoveRange(itemsRemoved);
                orderItemsRemovedIdList.AddRange(itemsRemoved.Select(t => t.Id));
                var orderRequest = CreateOrderDto(order, itemsRemoved, workerId);
                // If creating any new order fails, the method returns before SaveChangesAsync.
                // Removals queued on this context stay pending, but orders already created by the
                // create service may have been persisted on their own.
                var newOrderResult = await _orderCreateService.CreateOrder(orderRequest);

                if (!newOrderResult.IsSuccess)
                {
                    return ResultWithError<OrderSplittedByGuestsResult, CreatedOrUpdatedErrorResult>.CreateFail(newOrderResult.ErrorCode, newOrderResult.Message, newOrderResult.ErrorData);
                }
                newOrders.Add(newOrderResult.Value);
            }
            // The deletions must be saved before CalculateTotals so that order.OrderItems holds
            // only the items that remain on the original order.
            await _dbContext.SaveChangesAsync();
            var totals = order.CalculateTotals();
            order.Total = totals.Total;
            order.ItemTotal = totals.ItemTotal;
            order.TotalDiscount = totals.TotalDiscount;
            // Existing payments on the original order are deleted because they were made against
            // its pre-split total.
            var orderPayments = await _dbContext.OrderPayments.Where(t => t.OrderId == order.Id).ToListAsync();
            _dbContext.OrderPayments.RemoveRange(orderPayments);
            await _dbContext.SaveChangesAsync();
            var refreshedOriginalOrder = await _orderGetService.GetOrderById(orderHandledResult.Value.OrderId);
            // This assumes the order has a table, and throws InvalidOperationException when
            // TableModelId is null.
            var result = new OrderSplittedByGuestsResult(order.TableModelId.Value, orderHandledResult.Value.OrderUpdatedResponse,
                orderHandledResult.Value.OrderCreatedResponse, refreshedOriginalOrder,
                orderItemsRemovedIdList, newOrders
                );
            return ResultWithError<OrderSplittedByGuestsResult, CreatedOrUpdatedErrorResult>.CreateSuccess(result);
        }

        public async Task<Result<OrderWithRemovedOrderItemDto>> SplitOrderItemsByGuests(SplitGuestItemRequest moveOrderItemRequest)
        {
            var validateResult = await Validate(moveOrderItemRequest);
            if (!validateResult.IsSuccess)
            {
                return Result<OrderWithRemovedOrderItemDto>.CreateFail(validateResult.ErrorCode, validateResult.Message);
            }

            var fromOrder = validateResult.Value;
            // All existing items are deleted and rebuilt from the request, so any per-item data
            // not copied by CreateOrderItem is lost, such as discounts, labels, worker percent and
            // original price.
            var removedItems = fromOrder.OrderItems;
            _dbContext.OrderItems.RemoveRange(removedItems);
            foreach (var guestItems in moveOrderItemRequest.GuestItemSplittedDtos)
            {
                foreach (var guestItem in guestItems.GuestItems)
                {
                    // Items are created at the product's current price, not at the price of the
                    // item they replace.
                    var createdOrderItem = await CreateOrderItem(guestItem);
                    createdOrderItem.OrderId = moveOrderItemRequest.OrderId;
                    createdOrderItem.GuestIdentity = guestItems.Rank;
                    createdOrderItem.WorkerId = moveOrderItemRequest.WorkerId;
                    _dbContext.OrderItems.Add(createdOrderItem);
                }
            }

            await _dbContext.SaveChangesAsync();
            return Result<OrderWithRemovedOrderItemDto>.CreateSuccess(await _orderGetService.GetOrderById(moveOrderItemRequest.OrderId));
        }

        /// <summary>
        /// FindAsync returns null for an unknown ProductId, and the property access below then
        /// throws. Validate does not reject unknown products that are missing from the original
        /// order only when counts match.
        /// </summary>
        private async Task<OrderItem> CreateOrderItem(GuestItemByProductDto guestItemByProductDto)
        {
            var product = await _dbContext.Products.FindAsync(guestItemByProductDto.ProductId);
            return new OrderItem
            {
                ProductId = product.Id,
                IsTakeAway = false,
                Count = guestItemByProductDto.Quantity,
                GroupNumber = 1,
                Created = DateTime.Now,
                Price = product.Price,
                Total = product.Price * guestItemByProductDto.Quantity,
                UseInServicePercentage = product.UseInServicePercentage
            };
        }

        private async Task<Result<Order>> Validate(SplitGuestItemRequest moveOrderItemRequest)
        {
            var result = await _dbContext.Orders.Include(t => t.OrderItems).FirstOrDefaultAsync(t => t.Id == moveOrderItemRequest.OrderId);
            if (result == null)
            {
                return Result<Order>.CreateFail(Constants.EntityNotFound);
            }

            if (result.OrderItems.Any(t => t.IsTakeAway))
            {
                return Result<Order>.CreateFail(Constants.OrderItemContainsTakeAway, "Элемент содержит собой");
            }

            // Labels is dereferenced directly here, so an item with null Labels throws.
            if (result.OrderItems.Any(t => t.Labels.Length > 1))
            {
                return Result<Order>.CreateFail(Constants.OrderItemContainsLabel, "Элемент содержит продукт с маркировкой");
            }

            if (result.HasService)
            {
                return Result<Order>.CreateFail(Constants.OrderHasServiceItem, "Заказ содержит услугу и не может быть разделен");
            }

            // Counts are summed per product and rounded to 4 places, so fractional splits such as
            // 0.3333 + 0.3333 + 0.3334 compare equal to 1.
            var originalProductsAndCounts = result.OrderItems
                .GroupBy(t => t.ProductId)
                .Select(t => new ProductAndCount(t.Key, Math.Round(t.Sum(z => z.Count), 4)));

            var splittedProductsAndCounts = moveOrderItemRequest.GuestItemSplittedDtos.SelectMany(t => t.GuestItems)
                .GroupBy(t => t.ProductId)
                .Select(t => new ProductAndCount(t.Key, Math.Round(t.Sum(z => z.Quantity), 4)));
            // Except relies on ProductAndCount equality. Only products or counts in the original
            // that are missing from the split cause a failure; products present only in the split
            // are not detected.
            if (originalProductsAndCounts.Except(splittedProductsAndCounts).Count() >= 1)
            {
                //Оригинальный заказ должен быть разделён на валидные и строго одинаковые по всем признакам подзаказы
                return Result<Order>.CreateFail(Constants.NotAllItemsWereDistributed, "Не все элементы заказа были распределены");

            }

            return Result<Order>.CreateSuccess(result);
        }

        private CreateOrderDto CreateOrderDto(Order parentOrder, IEnumerable<OrderItem> newOrderItems, int workerId)
        {
            var createOrderDto = new CreateOrderDto
            {
                CompId = parentOrder.CompId,
                DiscountAmount = parentOrder.DiscountAmount,
                DiscountPercent = parentOrder.DiscountPercent,
                DeliveryPriceIncluded = parentOrder.DeliveryPriceIncluded,
                DeliverPrice = parentOrder.DeliverPrice,
                ItemTotal = newOrderItems.Sum(t => t.Total),
                ServicePercentage = parentOrder.ServicePercentage,
                OrderItems = newOrderItems.Select(t => new OrderitemDto
                {
                    Total = t.Price * t.Count,
                    Count = t.Count,
                    GroupNumber = t.GroupNumber,
                    GuestIdentity = t.GuestIdentity,
                    IsTakeAway = t.IsTakeAway,
                    Labels = t.Labels,
                    OrderId = t.OrderId,
                    OrderItemId = t.Id,
                    Price = t.Price,
                    ProductId = t.ProductId,
                    UseInServicePercentage = t.UseInServicePercentage,
                    WorkerId = t.WorkerId,
                    WorkerPercent = t.WorkerPercent
                }),
                WorkerId = workerId,
                OrderType = parentOrder.OrderType,
                ToTheDoor = parentOrder.ToTheDoor,
                TableModelId = parentOrder.TableModelId,
                CommentToCheque = parentOrder.Comment,
                IsResultOfSpilt = true,
                OriginalOrderId = parentOrder.Id,
                OrderPayments = Enumerable.Empty<PaymentOrderDto>(),
                ProductGroupId = parentOrder.ProductGroupId,
                SkipStopListChecking = true
            };
            // The split-off order has no service item of its own.
            var totals = createOrderDto.CalculateTotals(false);
            createOrderDto.Total = totals.Total;
            createOrderDto.TotalDiscount = totals.TotalDiscount;
            return createOrderDto;
        }

#if false // another version of this method (OrderMovingResult, MoveToExistingOrder/MoveToNewOrder are not in this program); the contract is served by OrderOperationService.GuestMove.cs
        public async Task<Result<MovingGuestItemsResult>> MoveGuestItemsToAnotherTable(MoveGuestToAnotherTableRequest moveGuestToExistingOrderRequest)
        {
            OrderMovingResult orderMovingResult;
            if (moveGuestToExistingOrderRequest.IsExistingOrder)
            {
                orderMovingResult = await MoveToExistingOrder(moveGuestToExistingOrderRequest);
            }
            else
            {
                orderMovingResult = await MoveToNewOrder(moveGuestToExistingOrderRequest);
            }

            // The source order is deleted once no items remain on it after the move.
            if (!orderMovingResult.SourceOrder.OrderItems.Any())
            {
                _dbContext.Orders.Remove(orderMovingResult.SourceOrder); //рудимент
            }

            await _dbContext.SaveChangesAsync();
            var responseData = new MovingGuestItemsResult
            {
                SourceOrderId = orderMovingResult.SourceOrder.Id
            };

            // A source order without a table gets no refreshed snapshot, and a deleted source
            // order yields null from GetOrderById here only if it still has a table.
            if (orderMovingResult.SourceOrder.TableModelId.HasValue)
            {
                responseData.SourceOrderServingTableId = orderMovingResult.SourceOrder.TableModelId.Value;
                var t = await _orderGetService.GetOrderById(orderMovingResult.SourceOrder.Id);
                responseData.SourceOrder = new RefreshedSourceOrderResult()
                {
                    DeliverPrice = t.DeliverPrice,
                    OrderItems = t.OrderItems,
                    GuestsCountInTakeAloneItems = t.GuestsCountInTakeAloneItems,
                    ItemTotalPrice = t.ItemTotalPrice,
                    OrderId = t.OrderId,
                    TotalPrice = t.TotalPrice
                };
            }
            else
            {
                responseData.SourceOrder = null;
            }

            // An OrderId of 0 means no destination order is reported back.
            if (moveGuestToExistingOrderRequest.OrderId != 0)
            {
                var destinationOrder = await _orderGetService.GetOrderById(moveGuestToExistingOrderRequest.OrderId);
                responseData.DestinationOrder = new DestinationOrderResult()
                {
                    OrderItems = destinationOrder.OrderItems,
                    GuestsCountInTakeAloneItems = destinationOrder.GuestsCountInTakeAloneItems,
                    ItemTotalPrice = destinationOrder.ItemTotalPrice,
                    OrderId = destinationOrder.OrderId,
                    TotalPrice = destinationOrder.TotalPrice,
                    DeliverPrice = destinationOrder.DeliverPrice
                };
            }
            else
            {
                responseData.DestinationOrder = null;
            }

            return Result<MovingGuestItemsResult>.CreateSuccess(responseData);
        }
#endif
    }
}
