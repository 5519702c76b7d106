/*
 * Imports an order received from Yandex into the local database inside one database transaction.
 * CreateYandexOrder rejects an order whose external id is already stored, then calls
 * CreateYandexInner. That method resolves the payment method and products, reserves stock, fills
 * item cost snapshots, finds or creates the customer, and saves the order with one payment and an
 * optional courier comment. If the saved order reports itself closed, payment transactions are
 * created before the commit. A failed inner result rolls the transaction back, and an exception is
 * logged and turned into a generic failure result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Infrastructure.Context;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using Microsoft.Extensions.Logging;
using TelviDor.Shared.Responses;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using Telvidor.Application.Extensions;
using Microsoft.EntityFrameworkCore;
using Telvidor.Application.Contract.Models.Common;

namespace Telvidor.Application.Services
{
    /// <summary>
    /// Gets _dbContext and FindOrCreateCustomerInfo from ExternalOrderBaseService, so the
    /// transaction opened here covers the saves the inner method makes through that context.
    /// </summary>
    public class YandexOrderService : ExternalOrderBaseService, IYandexOrderService
    {
        private readonly ILogger<YandexOrderService> _logger;
        private readonly IPaymentTransactionService _paymentTransactionService;
        private readonly IOrderNumberProvider _orderNumberProviderService;
        private readonly IWarehouseStockService _warehouseStockService;

        public YandexOrderService(
            TelviDorDbContext telviDorDbContext,
            ILogger<YandexOrderService> logger,
            IPaymentTransactionService paymentTransactionService,
            IOrderNumberProvider orderNumberProviderService,
            IWarehouseStockService warehouseStockService)
            : base(telviDorDbContext)
        {
            _logger = logger;
            _paymentTransactionService = paymentTransactionService;
            _orderNumberProviderService = orderNumberProviderService;
            _warehouseStockService = warehouseStockService;
        }

        public async Task<Result<YandexHandledOrder>> CreateYandexOrder(YandexOrder yandexOrder)
        {
            // Opened before the duplicate check so that the order save and any payment
            // transactions created for a closed order are committed or rolled back together.
            var transaction = await _dbContext.Database.BeginTransactionAsync();
            try
            {
                // The Yandex order id is stored in Order.ArticulId (see CreateYandexInner), so
                // this finds a repeated delivery of the same order before anything is written.
                var isOrderExists = await _dbContext.Orders.AnyAsync(t => t.ArticulId == yandexOrder.Id);
                if (isOrderExists)
                {
                    return Result<YandexHandledOrder>.CreateFail($"order with id {yandexOrder.Id} already exists");
                }

                var createYandexOrderResult = await CreateYandexInner(yandexOrder);
                if (!createYandexOrderResult.IsSuccess)
                {
                    await transaction.RollbackAsync();
                    return createYandexOrderResult;
                }

                // IsClosed comes from order.IsClosed() after the save, so payment transactions are
                // created only for orders already closed at import and need the saved OrderId.
                if (createYandexOrderResult.Value.IsClosed)
                {
                    await _paymentTransactionService.CreateOrderPaymentTransactionsAsync(createYandexOrderResult.Value.OrderId);
                }

                await transaction.CommitAsync();
                return createYandexOrderResult;

            }
            catch (Exception ex)
            {
                // Any exception, from stock reservation, SaveChanges or payment transaction
                // creation, ends here. The caller gets only a generic message and the details go
                // to the log.
                await transaction.RollbackAsync();
                _logger.LogError(ex, "Ошибка при создании заказа yandex");
                return Result<YandexHandledOrder>.CreateFail("Ошибка при создании заказа");
            }
            finally
            {
                // Runs on every path, including the early duplicate return, so the transaction
                // object is always released.
                if (transaction != null) { transaction.Dispose(); }
            }
        }

        /// <summary>
        /// Builds and saves the order. It returns a failure without writing anything when the
        /// payment method or any product is missing, because both checks run before the first
        /// write.
        /// </summary>
        private async Task<Result<YandexHandledOrder>> CreateYandexInner(YandexOrder yandexOrder)
        {
            var paymentMethod = await _dbContext.PaymentMethods
                .FirstOrDefaultAsync(t => t.GuidId == yandexOrder.PaymentInfo.PaymentMethodGuidId);
            if (paymentMethod == null)
            {
                return Result<YandexHandledOrder>.CreateFail($"Payment method with id {yandexOrder.PaymentInfo.PaymentMethodGuidId} not found");
            }

            var orderItemToCreate = new List<OrderItem>();

            // Matched against Product.ArticulId, not Product.Id, so incoming ProductId values are
            // external article ids. The lazy sequence is used inside the query below, where
            // Contains becomes an IN filter.
            var productsArticulIdList = yandexOrder.OrderItems.Select(t => t.ProductId);

            var productsListInDb = await _dbContext.Products
                .Where(t => productsArticulIdList.Contains(t.ArticulId))
                .Select(t => new { t.ArticulId, t.Id, t.Title, t.UseInServicePercentage })
                .ToListAsync();

            // Creates one order item per incoming line. The first unknown product stops the whole
            // order, so stock is never reserved for a partly valid order.
            foreach (var yandexOrderItem in yandexOrder.OrderItems)
            {
                var productInDb = productsListInDb.FirstOrDefault(t => t.ArticulId == yandexOrderItem.ProductId);

                if (productInDb == null)
                {
                    return Result<YandexHandledOrder>.CreateFail($"product with id {yandexOrderItem.ProductId} not found");
                }

                // For example, Quantity 3 at Price 150 gives a Total of 450 for the line.
                var orderItemTotal = yandexOrderItem.Quantity * yandexOrderItem.Price;

                // Every item gets GuestIdentity 1, GroupNumber 1 and no labels, so an imported
                // order always forms a single group.
                var orderItemToAdd = new OrderItem
                {
                    ProductId = productInDb.Id,
                    Count = yandexOrderItem.Quantity,
                    Price = yandexOrderItem.Price,
                    Total = orderItemTotal,
                    UseInServicePercentage = productInDb.UseInServicePercentage,
                    Created = DateTime.Now,
                    GuestIdentity = 1,
                    GroupNumber = 1,
                    Labels = Array.Empty<string>()
                };
                orderItemToCreate.Add(orderItemToAdd);
            }
            // An exception thrown here reaches the catch in CreateYandexOrder, which rolls back
            // the transaction.
            await _warehouseStockService.ReserveProductsAsync(orderItemToCreate.Select(t => new StockModel(t)), Enumerable.Empty<StockModel>(), true);
            // Fills each item's self price and recipe snapshot id before the items are attached to
            // the order, so they are saved together with it.
            await _dbContext.SetOrderItemsSelfPriceAndRecipeSnapshotId(orderItemToCreate);

            // The returned ids link the order to the customer. The address and phone number are
            // reused in the call-center DTO below.
            var customerAndAddress = await FindOrCreateCustomerInfo(yandexOrder.DeliveryInfo);

            // ItemTotal, Total and DeliverPrice come straight from Yandex's payment info and are
            // not summed from the items, so they may differ from the sum of item totals.
            var order = new Order
            {
                ArticulId = yandexOrder.Id,
                ItemTotal = yandexOrder.PaymentInfo.ItemTotal,
                Total = yandexOrder.PaymentInfo.Total,
                Created = DateTime.Now,
                CustomerAddressId = customerAndAddress.CustomerAddressId,
                CustomerId = customerAndAddress.CustomerId,
                OrderType = yandexOrder.OrderType,
                DeliverPrice = yandexOrder.PaymentInfo.DeliveryPrice,
                OrderStatus = OrderStatus.OrderConfirmed,
                ExternalOrder = ExternalOrderType.Yandex,
                OrderItems = orderItemToCreate.ToList(),
                Comment = yandexOrder.Comment,
                DeliveryPriceIncluded = yandexOrder.DeliveryPriceIncluded,
                ExternalOrderId = yandexOrder.EatsId,
                OnlineOrderId = yandexOrder.OnlineOrderId,
                YandexDetail = new YandexOrderDetail
                {
                    Discriminator = yandexOrder.YandexDetail.Discriminator,
                    Platform = yandexOrder.YandexDetail.Platform,
                    ClientArrivementDate = yandexOrder.YandexDetail.ClientArrivementDate,
                    CourierArrivementDate = yandexOrder.YandexDetail.CourierArrivementDate,
                    DeliveryDate = yandexOrder.YandexDetail.DeliveryDate,
                    Change = yandexOrder.PaymentInfo.Change,
                    EatsId = yandexOrder.EatsId,
                    PickupCode = yandexOrder.YandexDetail.PickupCode
                },
                OrderPayments = new List<OrderPayment>(),
                ExternalName = "yandex",
                SendedToTax = true
            };

            order.OrderStatus = OrderStatus.OrderConfirmed;
            // A single payment covers the full Total with the resolved method. Change is kept in
            // YandexOrderDetail instead.
            var orderPayment = new OrderPayment
            {
                PaymentAmount = yandexOrder.PaymentInfo.Total,
                PaymentMethodId = paymentMethod.Id
            };
            order.OrderPayments.Add(orderPayment);

            // The number depends on the order type and is assigned before the save so that it is
            // stored with the order.
            order.OrderNumber = await _orderNumberProviderService.GetOrderNumber(order.OrderType);

            // A non-blank comment is kept both in Order.Comment and as a courier-type OrderComment
            // stamped with the order's creation time.
            if (!string.IsNullOrWhiteSpace(yandexOrder.Comment))
            {
                order.OrderComments = new List<OrderComment>
                {
                    new OrderComment
                    {
                        CommentType = OrderCommentType.CourierComment,
                        Content = yandexOrder.Comment,
                        Created = order.Created
                    }
                };
            }

            this._dbContext.Orders.Add(order);

            // Assigns order.Id, which the DTO, the result and the outer payment step need. The
            // data stays uncommitted until CreateYandexOrder commits.
            await _dbContext.SaveChangesAsync();

            var callCenterOrderDto = new CallCenterOrderDTO
            {
                CustomerAddress = customerAndAddress.Address,
                CustomerPhoneNumber = customerAndAddress.PhoneNumber,
                OrderId = order.Id,
                OrderNumber = order.OrderNumber,
                Total = order.Total,
                ArticulId = order.ArticulId,
                Created = order.Created,
                OrderStatus = order.OrderStatus,
                OrderType = order.OrderType,
                DeliveryPrice = order.DeliverPrice
            };

            // The creator can be null, and the ?. accesses below then give a null name and
            // WorkerId.
            var creator = await _dbContext.Workers.FindAsync(order.WorkerCreateId);

            // The expanded item list is built once and shared by the kitchen data and the result.
            var orderItems = await order.OrderItems.EnsureFromOrderItems(_dbContext);

            // Kitchen ticket data for the new order carries the raw Yandex comment and the
            // assigned order number.
            var kitchenData = new OrderKitchenData(
                order.Created,
                yandexOrder.Comment,
                order.OrderNumber,
                creator?.Name,
                creator?.Name,
                string.Empty,
                string.Empty,
                0,
                order.OrderType,
                orderItems
                );

            // IsClosed drives the payment step in CreateYandexOrder. ExternalYandexDetail repeats
            // the incoming timing and pickup fields for the caller.
            return Result<YandexHandledOrder>.CreateSuccess(new()
            {
                CallCenterOrder = callCenterOrderDto,
                OrderId = order.Id,
                Total = order.Total,
                OrderItems = orderItems,
                KitchenData = kitchenData,
                WorkerId = creator?.Id,
                OrderNumber = order.OrderNumber,
                IsClosed = order.IsClosed(),

                ExternalYandexDetail = new ExternalYandexDetailDto
                {
                    ClientArrivementDate = yandexOrder.YandexDetail.ClientArrivementDate,
                    CourierArrivementDate = yandexOrder.YandexDetail.CourierArrivementDate,
                    DeliveryDate = yandexOrder.YandexDetail.DeliveryDate,
                    Discriminator = yandexOrder.YandexDetail.Discriminator,
                    EatsId = yandexOrder.EatsId,
                    PickupCode = yandexOrder.YandexDetail.PickupCode
                }
            });
        }
    }
}
