/*
 * Turns a call-center order message into an unsaved Order entity, wrapped in a Result that fails
 * when any product or payment method can't be resolved. It first resolves the customer and address
 * through the customer service and finds the creating worker. It then copies the header fields and
 * maps each item through one batched product lookup. Payments, the kitchen comment and the worker
 * percentages are added last. Nothing is saved here; the caller receives the entity to persist.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.WebApi.Mapper;
using TelviDor.WebApi.Models;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Builders
{
    public class CallCenterOrderBuilder : ICallCenterOrderBuilder
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly ICustomerHandleService _customerHandleService;

        public CallCenterOrderBuilder(TelviDorDbContext dbContext, ICustomerHandleService customerHandleService)
        {
            _dbContext = dbContext;
            _customerHandleService = customerHandleService;
        }

        /// <summary>
        /// Returns at the first product or payment method that can't be found, so a partially built
        /// order is never handed back as a success.
        /// </summary>
        public async Task<Result<Order>> BuildFromCallCenterOrder(OrderFromCallCenter orderFromCallCenter)
        {
            var customerAndAddress = await _customerHandleService.HandleCustomer(new CustomerOrderDto()
            {
                CustomerAddress = orderFromCallCenter.CustomerAddress,
                CustomerPhoneNumber = orderFromCallCenter.PhoneNumber,
                DeliveryPrice = orderFromCallCenter.DeliverPrice,
                CustomerName = orderFromCallCenter.CustomerName
            });
            // Workers are matched by their ArticulId, not their database Id; when none matches,
            // WorkerCreateId and every item's WorkerId stay null.
            var worker = await _dbContext.Workers.FirstOrDefaultAsync(x => x.ArticulId == orderFromCallCenter.WorkerCreatedId);
            var order = new Order()
            {
                OnlineOrderId = orderFromCallCenter.Id,
                Comment = orderFromCallCenter.CommentToCheque,
                Created = System.DateTime.Now,
                DeliverPrice = orderFromCallCenter.DeliverPrice,
                CustomerAddressId = customerAndAddress?.CustomerAddressId,
                CustomerId = customerAndAddress?.CustomerId,
                DiscountAmount = orderFromCallCenter.DiscountAmount,
                WorkerCreateId = worker?.Id,
                ToTheDoor = orderFromCallCenter.ToTheDoor,
                DiscountPercent = orderFromCallCenter.DiscountPercent,
                Total = orderFromCallCenter.PayedTotal,
                TotalDiscount = orderFromCallCenter.TotalDiscount,
                OrderType = orderFromCallCenter.OrderType.HasFlag(TelviDor.Domain.Entities.OrderType.Delivery) ? TelviDor.Domain.Entities.OrderType.Delivery : TelviDor.Domain.Entities.OrderType.FromRestaurant,
                ItemTotal = orderFromCallCenter.Total,
                OrderItems = new List<OrderItem>(),
                DeliveryPriceIncluded = true,
                OrderStatus = TelviDor.Domain.Entities.OrderStatus.Open,
                ExternalOrder = ExternalOrderType.Local,
                OrderPayments = new List<OrderPayment>(),
                LastAppliedVersion = orderFromCallCenter.Version,
                ExternalPaymentStatus = orderFromCallCenter.QuavonoOrderFromCallCenter != null ? ExternalPaymentStatus.NeedRefund : ExternalPaymentStatus.NotSet,
            };

            if (orderFromCallCenter.QuavonoOrderFromCallCenter != null)
            {
                order.QuavonoOrder = new QuavonoOrder()
                {
                    EvnovikOrderId = orderFromCallCenter.QuavonoOrderFromCallCenter.EvnovikOrderId,
                    CheckoutUrl = orderFromCallCenter.QuavonoOrderFromCallCenter.CheckoutUrl,
                    QuavonoOrderId = orderFromCallCenter.QuavonoOrderFromCallCenter.QuavonoOrderId,
                };
            }

            // Item ProductId values are articul codes, which are translated to database ids below.
            var productsArticuls = orderFromCallCenter.OrderItems.Select(t => t.ProductId).ToList();

            // One query fetches every needed product rather than one query per item.
            var productsArtilcesWithIds = await _dbContext.Products
                .Where(t => productsArticuls.Contains(t.ArticulId))
                .Select(t => new
                {
                    ArticulId = t.ArticulId,
                    ProductId = t.Id
                }).ToListAsync();

            // Grouping keeps one id per articul even if several products share it, taking
            // whichever row the query returned first. For example, rows (5, 10) and (5, 12) give
            // the entry 5 → 10.
            var products = productsArtilcesWithIds.GroupBy(t => t.ArticulId).ToDictionary(t => t.Key,
                t => t.First().ProductId);

            foreach (var item in orderFromCallCenter.OrderItems)
            {
                var orderItemResult = BuildOrderItem(item, products);
                if (!orderItemResult.IsSuccess)
                {
                    return Result<Order>.CreateFail(orderItemResult.ErrorCode, orderItemResult.Message);
                }

                orderItemResult.Value.WorkerId = worker?.Id;

                order.OrderItems.Add(orderItemResult.Value);
            }

            // The snapshot step runs only when the order's Closed value differs from
            // DateTime.MinValue.
            if (order.Closed != System.DateTime.MinValue)
            {
                await _dbContext.SetOrderItemsSelfPriceAndRecipeSnapshotId(order.OrderItems);
            }

            foreach (var item in orderFromCallCenter.OrderPayments)
            {
                // Payment methods are looked up by GuidId, one query per payment.
                var paymentMethod = await _dbContext.PaymentMethods.FirstOrDefaultAsync(t => t.GuidId == item.PaymentMethodGuidId);

                if (paymentMethod == null)
                {
                    return Result<Order>.CreateFail($"Payment method with id {item.PaymentMethodGuidId} not found");
                }

                order.OrderPayments.Add(new OrderPayment()
                {
                    PaymentAmount = item.PaymentAmount,
                    PaymentMethodId = paymentMethod.Id
                });
            }

            // A kitchen comment that is null, empty or only whitespace adds no OrderComment. When
            // one is added, it gets the order's creation time.
            if (!string.IsNullOrWhiteSpace(orderFromCallCenter.CommentToKitchen))
            {
                order.OrderComments = new List<OrderComment>
                {
                    new OrderComment()
                    {
                        CommentType = OrderCommentType.FromOnline, Content = orderFromCallCenter.CommentToKitchen,
                        Created = order.Created
                    }
                };
            }


            if (order.Closed != System.DateTime.MinValue)
            {

                // The first item's WorkerPercent is used for both the created and closed
                // percentages; an order with no items gets 0.
                var workerPercent = order.OrderItems.Any() ? order.OrderItems.First().WorkerPercent : 0;


                order.WorkerCreatedPercent = workerPercent;
                order.WorkerClosedPercent = workerPercent;

            }

            return Result<Order>.CreateSuccess(order);
        }

        /// <summary>
        /// Fails when the articul has no entry in the lookup built by the caller; otherwise the
        /// mapper builds the item with the resolved database product id.
        /// </summary>
        private Result<OrderItem> BuildOrderItem(CallCenterOrderItem callCenterOrderItem,
            Dictionary<int, int> products)
        {
            if (!products.TryGetValue(callCenterOrderItem.ProductId, out var productRealId))
                return Result<OrderItem>.CreateFail($"Product with id {callCenterOrderItem.ProductId} not found");

            var orderItem = MapperHelper.FromCallCenterOrderItemDto(callCenterOrderItem, productRealId);

            return Result<OrderItem>.CreateSuccess(orderItem);
        }
    }
}
