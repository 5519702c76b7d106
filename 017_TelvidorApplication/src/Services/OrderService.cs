/*
 * Creates a new order from an incoming request. It validates the request and builds an Order
 * entity with its totals, an optional time-billed service item, the customer link, payments and
 * order items. It then reserves stock, assigns an order number and saves the order. CreateOrder is
 * the entry point and passes the request to HandleOrder, which calls HandleService, HandlePayment,
 * HandleOrderItems and HandlePreOrder in a fixed order, because later steps read what earlier ones
 * put on the order: Total, OrderItems and the saved Id. Requests flagged for instant completion
 * are closed at once, with a work shift and worker percentages; other requests keep a total
 * adjusted by the service cost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Models.Common;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Telvidor.Application.Services
{
    /// <summary>
    /// Implements order creation only; every collaborator arrives through the constructor, and the
    /// shared db context collects all entity changes until the single save in HandleOrder.
    /// </summary>
    internal class OrderService : IOrderCreateService
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IOrderNumberProvider _orderNumberProviderService;
        private readonly ILogger<OrderService> _logger;
        private readonly IShiftQueryService _shiftService;
        private readonly IOrderValidator _orderValidator;
        private readonly IOrderServiceJobScheduler _orderServiceJobScheduler;
        private readonly IWarehouseStockService _warehouseStockService;
        private readonly ICustomerHandleService _customerHandleService;

        public OrderService(TelviDorDbContext dbContext,
            IOrderNumberProvider orderNumberProviderService,
            ILogger<OrderService> logger,
            IShiftQueryService shiftService,
            IOrderValidator orderValidator,
            IOrderServiceJobScheduler orderServiceJobScheduler,
            IWarehouseStockService warehouseStockService,
            ICustomerHandleService customerHandleService)
        {
            _dbContext = dbContext;
            _orderNumberProviderService = orderNumberProviderService;
            _logger = logger;
            _shiftService = shiftService;
            _orderValidator = orderValidator;
            _orderServiceJobScheduler = orderServiceJobScheduler;
            _warehouseStockService = warehouseStockService;
            _customerHandleService = customerHandleService;
        }

        /// <summary>
        /// Validation runs before anything is read or written, so a rejected request returns the
        /// validator's error code and leaves no trace. The request object is changed in place
        /// afterwards.
        /// </summary>
        public async Task<ResultWithError<IOrderResponse, CreatedOrUpdatedErrorResult>> CreateOrder(IOrderCreateDto createOrderDto)
        {
            var orderValidatorStatus = await _orderValidator.Validate(createOrderDto);
            if (!orderValidatorStatus.IsSuccess)
            {
                return ResultWithError<IOrderResponse, CreatedOrUpdatedErrorResult>.CreateFail(orderValidatorStatus.ErrorCode);
            }

            // Only Common orders keep a table, so any table id sent with another order type is
            // cleared before the entity is built.
            if (createOrderDto.OrderType != OrderType.Common)
            {
                createOrderDto.TableModelId = null;
            }

            return await HandleOrder(createOrderDto);
        }

        private async Task<ResultWithError<IOrderResponse, CreatedOrUpdatedErrorResult>> HandleOrder(IOrderCreateDto createOrderDto)
        {
            // Resolved first because both the totals calculation and the later total adjustment
            // depend on whether a service item exists and uses a service percentage.
            var serviceItem = await HandleService(createOrderDto);

            // The flag is true only when a service item was returned and its service uses a
            // percentage; a null item counts as false.
            var totals = createOrderDto.CalculateTotals(serviceItem?.UseServicePercentage == true);

            var order = new Order()
            {
                TableModelId = createOrderDto.TableModelId,
                WorkerCreateId = createOrderDto.WorkerId,
                DiscountPercent = createOrderDto.DiscountPercent,
                ItemTotal = totals.ItemTotal,
                OrderType = createOrderDto.OrderType,
                CompId = createOrderDto.CompId,
                ServicePercentage = createOrderDto.ServicePercentage,
                Comment = createOrderDto.CommentToCheque,
                Total = totals.Total,
                ToTheDoor = createOrderDto.ToTheDoor,
                TotalDiscount = totals.TotalDiscount,
                DeliverPrice = createOrderDto.DeliverPrice,
                Created = DateTime.Now,
                DeliveryPriceIncluded = createOrderDto.DeliveryPriceIncluded,
                DiscountAmount = createOrderDto.DiscountAmount,
                OrderStatus = OrderStatus.New,
                ParentOrderId = createOrderDto.IsResultOfSpilt ? createOrderDto.OriginalOrderId : null,
                Change = createOrderDto.Change,
                OrderPayments = new List<OrderPayment>(),
                ProductGroupId = createOrderDto.ProductGroupId > 0 ? createOrderDto.ProductGroupId : null,
                ServiceItemCost = createOrderDto.ServiceItemCost,
                WaiterId = createOrderDto.WaiterId is null or 0 ? createOrderDto.WorkerId : createOrderDto.WaiterId,
                LastAppliedVersion = 1,
                LoyaltyDiscount = createOrderDto.LoyaltyDiscount,
                GuestCount = createOrderDto.GuestCount,
                // the open day shift, as the mobile order route of the earlier version stamped it
                ShiftId = (await _dbContext.GetActiveShift())?.Id
            };

            // Guarantees HandlePayment can sum and enumerate the payments even when the request
            // sent none.
            createOrderDto.OrderPayments ??= new List<PaymentOrderDto>();

            string phoneNumber = null;

            // The customer is resolved before completion because the phone number it yields feeds
            // the worker percent lookup below and the response.
            if (createOrderDto.CustomerOrderDto != null)
            {
                var customerAndAddress =
                    await _customerHandleService.HandleCustomer(createOrderDto.CustomerOrderDto);
                order.CustomerAddressId = customerAndAddress.CustomerAddressId;
                order.CustomerId = customerAndAddress.CustomerId;
                phoneNumber = customerAndAddress?.PhoneNumber;
            }

            // Instant completion needs a shift for the creating worker; if none is found, the
            // order is not built further and the shift service's error code is returned.
            if (createOrderDto.InstantlyCompleteOrder)
            {
                var result = await _shiftService.GetAppropriateShift(createOrderDto.WorkerId.GetValueOrDefault());
                if (!result.IsSuccess)
                {
                    return ResultWithError<IOrderResponse, CreatedOrUpdatedErrorResult>.CreateFail(result.ErrorCode);
                }

                order.Complete(createOrderDto.WorkerId);
                order.WorkerShiftId = result.Value.Id;

                // Called after Complete so the percentages are read with whatever Complete set on
                // the order, including WorkerCloseId.
                var (createdPercent, closedPercent, waiterPercent) =
                    await _dbContext.GetWorkersPercent(order.WaiterId, order.WorkerCreateId, order.WorkerCloseId,
                        order.OrderType, phoneNumber);

                // Waiter percent applies only to Common orders; every other order type stores 0.
                order.WaiterPercent = order.OrderType ==
                                      OrderType.Common
                    ? waiterPercent
                    : 0m;
                order.WorkerCreatedPercent = createdPercent;
                order.WorkerClosedPercent = closedPercent;
            }
            else
            {
                // For orders left open, the total is recomputed with the service cost, using the
                // percentage mode only when the service is started and uses a service percentage.
                var calculationUsingPercentage = serviceItem is { IsStarted: true, UseServicePercentage: true };
                order.Total = totals.Total
                    .CalculateTotalIfServiceItemExist(order.ServicePercentage, totals.ServiceCost,
                        calculationUsingPercentage);
            }

            order.ServiceItem = serviceItem;
            // HasService mirrors whether HandleService produced an item, so orders without a
            // started service with intervals get false.
            order.HasService = order.ServiceItem != null;
            // Payments are built before items and read order.Total, which was already settled
            // above in either branch.
            await HandlePayment(createOrderDto, order);
            await HandleOrderItems(createOrderDto, order);
            // Stock is reserved from the items just built, so this must follow HandleOrderItems.
            // On failure the order has not been saved, and the missing products are returned with
            // their remainders.
            if (!createOrderDto.SkipStopListChecking)
            {
                var reserveResult = await _warehouseStockService.ReserveProductsAsync(
                    order.OrderItems.Select(t => new StockModel(t)),
                    Enumerable.Empty<StockModel>(), false);
                if (!reserveResult.Success)
                {
                    return ResultWithError<IOrderResponse, CreatedOrUpdatedErrorResult>.CreateFail(
                        Constants.InsufficientProductStock,
                        null,
                        CreatedOrUpdatedErrorResult.StockFailed(reserveResult.OutStockProducts.Select(t =>
                            new StockErrorItem(t.ProductId, t.ProductName, t.Remainder))));
                }
            }

            // The number is taken per order type only after the stock check passes, right before
            // saving.
            order.OrderNumber = await _orderNumberProviderService.GetOrderNumber(order.OrderType);
            order.AddKitchenComment(createOrderDto.CommentToKitchen);

            _dbContext.Orders.Add(order);
            // The save gives the order its Id, which the scheduled job, the pre-order link and the
            // fiscal payment query below all need.
            await _dbContext.SaveChangesAsync();

            // A job is registered only when the request's service has a time limit; it uses the
            // expected close date, or the order's Created time when that is null.
            if (createOrderDto.Service is {TimeLimit: not null})
            {
                await _orderServiceJobScheduler.RegisterServiceTimeLimitJob(order.Id,
                    createOrderDto.Service.ExpectedTimeLimitClosedDate ?? order.Created);
            }

            // Runs after the first save because it loads the order by Id and saves again,
            // replacing the customer and address with the pre-order's.
            var preOrderPreOrderPrePayments = await HandlePreOrder(createOrderDto.PreOrderId, order.Id);

            var iamOrderItems = await _dbContext.ToIAmOrderItems(order.OrderItems, createOrderDto.OrderItems);

            var worker = await _dbContext.Workers.FindAsync(order.WorkerCreateId);

            // Table and hall titles are looked up only for Common orders; for other types both
            // come back null in the response.
            var tableData = order.OrderType == OrderType.Common
                ? await _dbContext.Tables.Select(t => new {t.Title, t.Id, HallTitle = t.Hall.Title})
                    .FirstOrDefaultAsync(t => t.Id == order.TableModelId)
                : null;
            
            // Queried from the database after saving, so it sees the payment methods of the stored
            // payments rather than the request.
            var hasFiscalPayments = await _dbContext.OrderPayments
                .AnyAsync(t => t.PaymentMethod.IsFiscal && t.OrderId == order.Id);

            var paymentData = await _dbContext.ToPaymentData(order.OrderPayments);

            return ResultWithError<IOrderResponse, CreatedOrUpdatedErrorResult>.CreateSuccess(new OrderResponse(order.Id,
                order.TableModelId,
                order.WorkerCreateId,
                order.CustomerId,
                phoneNumber,
                order.Total,
                order.ItemTotal,
                order.TotalDiscount,
                order.DeliverPrice,
                order.ServicePercentage,
                order.Created,
                order.Closed,
                order.OrderType,
                order.OrderNumber,
                worker?.Name,
                tableData?.Title,
                tableData?.HallTitle,
                createOrderDto.CommentToKitchen,
                order.ToTheDoor,
                hasFiscalPayments,
                order.HasService,
                order.LastAppliedVersion,
                iamOrderItems,
                paymentData,
                preOrderPreOrderPrePayments) { LoyaltyDiscount = order.LoyaltyDiscount });
        }

        /// <summary>
        /// Builds one OrderItem per request line, copying combo contents from the product. It
        /// throws ArgumentException when a product id is not found, so a single unknown product
        /// stops the whole order.
        /// </summary>
        private async Task HandleOrderItems(IOrderCreateDto createOrderDto, Order order)
        {
            order.OrderItems ??= new List<OrderItem>();

            // All product ids are fetched in one query; duplicate ids in the request simply match
            // the same dictionary entry.
            var productsIdList = createOrderDto.OrderItems.Select(t => t.ProductId).ToList();
            var productsFromDb = await _dbContext.Products
                .Where(t => productsIdList.Contains(t.Id))
                .Select(t => new
                {
                    t.Id,
                    t.IsCombo,
                    ComboItems = t.ProductComboItems.Select(c => new {c.ComboItemId, c.Count}),
                })
                .ToDictionaryAsync(t => t.Id);

            foreach (var orderItem in createOrderDto.OrderItems)
            {
                if (!productsFromDb.TryGetValue(orderItem.ProductId, out var productWithComboItems))
                {
                    throw new ArgumentException($"Product with id {orderItem.ProductId} not found");
                }

                // Group and guest numbers below 1 become 1 (a group of 0 becomes 1), Total is
                // Price times Count (2.5 × 4 = 10), take-away lines never count toward the service
                // percentage, and null labels become an empty array.
                var entity = new OrderItem
                {
                    Count = orderItem.Count,
                    Created = DateTime.Now,
                    GroupNumber = Math.Max(1, orderItem.GroupNumber),
                    IsTakeAway = orderItem.IsTakeAway,
                    Labels = orderItem.GetLabels() ?? Array.Empty<string>(),
                    Price = orderItem.Price,
                    ProductId = orderItem.ProductId,
                    Total = orderItem.Price * orderItem.Count,
                    UseInServicePercentage = orderItem.UseInServicePercentage && !orderItem.IsTakeAway,
                    WorkerPercent = orderItem.WorkerPercent,
                    WorkerId = createOrderDto.WorkerId,
                    GuestIdentity = Math.Max(1, orderItem.GuestIdentity),
                    Comment = orderItem.Comment,
                    IsCombo = productWithComboItems.IsCombo,
                    OrderComboItems = productWithComboItems.ComboItems.Select(t => OrderComboItem.Create(t.Count, t.ComboItemId)).ToList()
                };

                order.OrderItems.Add(entity);
            }

            // Worker percents are set after every item exists, using the order type and the
            // customer phone number from the request.
            await _dbContext.HandleOrderItemsWorkerPercent(order.OrderItems, createOrderDto.OrderType,
                createOrderDto.CustomerOrderDto?.CustomerPhoneNumber);

            // Self price and recipe snapshot are stored only for orders completed at creation.
            if (createOrderDto.InstantlyCompleteOrder)
            {
                await _dbContext.SetOrderItemsSelfPriceAndRecipeSnapshotId(order.OrderItems);
            }
        }

        /// <summary>
        /// Copies the request's payments onto the order. When the order is completed at once and is
        /// not a debt, it first tops up the payments so they cover the total.
        /// </summary>
        private async Task HandlePayment(IOrderCreateDto createOrderDto, Order order)
        {
            order.OrderPayments ??= new List<OrderPayment>();

            if (createOrderDto.InstantlyCompleteOrder && !createOrderDto.IsDebt)
            {
                var preOrderPrepaymentsAmount = await _dbContext.GetPreOrderPrepaymentsAmountByPreOrderId(createOrderDto.PreOrderId);

                // Prepayments already made on a linked pre-order count toward the paid amount.
                var paymentAmount = createOrderDto.OrderPayments.Sum(t => t.PaymentAmount) + preOrderPrepaymentsAmount;

                if (paymentAmount < order.Total)
                {
                    // The shortfall goes onto the first payment. If there is none, a zero cash
                    // payment using the payment method with the fixed GuidId is created and
                    // becomes the only payment.
                    var firstPayment = createOrderDto.OrderPayments.FirstOrDefault();
                    if (firstPayment == null)
                    {
                        var paymentMethod = await _dbContext.PaymentMethods.FirstOrDefaultAsync(t => t.GuidId == "59FFAC8D-ACE5-4758-8FB7-6C1F69713C37");

                        firstPayment = new PaymentOrderDto(0, 0, false, PaymentType.Cash, 0m, paymentMethod.Id, paymentMethod.Title, paymentMethod.GuidId);
                        createOrderDto.OrderPayments = new List<PaymentOrderDto>()
                        {
                            firstPayment
                        };
                    }

                    // The increase is the request's Total minus the summed amount: with a Total of
                    // 500, payments of 300 and prepayments of 100, the first payment grows by 100.
                    firstPayment.PaymentAmount += createOrderDto.Total - paymentAmount;
                }
            }

            // Only amount and method are copied to the entity; the other fields of the request
            // payment are not stored.
            foreach (var payment in createOrderDto.OrderPayments)
            {
                var orderPayment = new OrderPayment()
                {
                    PaymentAmount = payment.PaymentAmount,
                    PaymentMethodId = payment.PaymentMethodId
                };

                order.OrderPayments.Add(orderPayment);
            }
        }

        /// <summary>
        /// With no pre-order id nothing changes and an empty list is returned. Otherwise the
        /// pre-order is marked Confirmed and linked to the order, the order takes the pre-order's
        /// customer and address, and the paid prepayments are returned.
        /// </summary>
        private async Task<IEnumerable<PreOrderPrePaymentGetDto>> HandlePreOrder(int? preOrderId, int orderId)
        {
            if (!preOrderId.HasValue)
            {
                return Enumerable.Empty<PreOrderPrePaymentGetDto>();
            }

            var preOrder = await _dbContext.PreOrders.FindAsync(preOrderId.Value);
            preOrder.OrderId = orderId;
            preOrder.State = PreOrderState.Confirmed;
            var order = await _dbContext.Orders.FindAsync(orderId);
            order.CustomerId = preOrder.CustomerId;
            order.CustomerAddressId = preOrder.CustomerAddressId;
            _dbContext.Orders.Update(order);
            
            await _dbContext.SaveChangesAsync();

            return await _dbContext.PrePayments.Where(t => t.PreOrderId == preOrder.Id).OnlyPayed()
                .Select(t => new PreOrderPrePaymentGetDto(t.Id, t.PaymentAmount, t.PaymentMethodId,
                    t.PaymentMethod.Title, t.CreatedAt, t.PreOrderId, t.PaymentMethod.Type, t.PaymentMethod.GuidId))
                .ToListAsync();
        }

        /// <summary>
        /// Returns null unless the request carries a started service with at least one interval,
        /// which is why callers treat a null item as no service.
        /// </summary>
        private async ValueTask<OrderServiceItem> HandleService(IOrderCreateDto orderCreateDto)
        {
            if (orderCreateDto.Service == null || orderCreateDto.Service.Intervals == null ||
                !orderCreateDto.Service.Intervals.Any() || !orderCreateDto.Service.IsStarted)
            {
                return null;
            }

            // Service and rate schedule are loaded to copy UseServicePercentage and
            // MinimumDuration onto the item; WorkerId.Value throws when the request has no worker
            // id.
            var service = await _dbContext.Services.FindAsync(orderCreateDto.Service.ServiceId);
            var rateSchedule = await _dbContext.GetRateSchedule(orderCreateDto.Service.ServiceId);
            var serviceItem = new OrderServiceItem
            {
                ServiceId = orderCreateDto.Service.ServiceId,
                IsStarted = orderCreateDto.Service.IsStarted,
                TimeLimit = orderCreateDto.Service.TimeLimit,
                Intervals = new List<OrderServiceItemInterval>(),
                CreatedAt = DateTime.Now,
                WorkerStartedId = orderCreateDto.WorkerId!.Value,
                MinimumDuration = rateSchedule.MinimumDuration,
                UseServicePercentage = service.UseServicePercentage
            };

            if (orderCreateDto.Service.Intervals.Any())
            {
                // Only the interval with the latest StartedAt is copied; earlier intervals in the
                // request are not stored.
                var lastStartedDate = orderCreateDto.Service.Intervals.OrderByDescending(f => f.StartedAt).First();

                var modificationPrice = 0m;

                // The modification price is taken from the tariff modification when one is
                // referenced; otherwise it stays 0.
                if (lastStartedDate.TariffModificationId != null)
                {
                    var tariffModification =
                        await _dbContext.TariffModifications.FindAsync(lastStartedDate.TariffModificationId);
                    modificationPrice = tariffModification.Price;
                }

                var orderServiceItemInterval = new OrderServiceItemInterval()
                {
                    TariffId = lastStartedDate.TariffId,
                    Price = lastStartedDate.Price,
                    TariffModificationId = lastStartedDate.TariffModificationId,
                    StartedAt = lastStartedDate.StartedAt,
                    ModificationPrice = modificationPrice
                };

                serviceItem.Intervals.Add(orderServiceItemInterval);
            }

            return serviceItem;
        }
    }
}
