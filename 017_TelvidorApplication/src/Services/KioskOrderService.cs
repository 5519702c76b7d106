using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Models.Common;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Dapper;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Telvidor.Application.Services
{
    public class KioskOrderService : IKioskOrderService
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IOrderNumberProvider _orderNumberProviderService;
        private readonly IWarehouseStockService _warehouseStockService;


        public KioskOrderService(
            TelviDorDbContext dbContext,
            IOrderNumberProvider orderNumberProviderService,
            IWarehouseStockService warehouseStockService
            )
        {
            _dbContext = dbContext;
            _orderNumberProviderService = orderNumberProviderService;
            _warehouseStockService = warehouseStockService;
        }

        public async Task<Result<KioskOrderCreatedDto>> CreateOrder(KioskOrderDto kioskOrderDto)
        {
            var dbOrder = await _dbContext.Orders.Where(t => t.IdempotencyId == kioskOrderDto.IdempotencyId).Select(s => new KioskOrderCreatedDto
            {
                CreatedAt = s.Created,
                Id = s.Id,
                OrderNumber = s.OrderNumber,
                OrderType = s.OrderType.HasFlag(OrderType.TakeAwayPackage) ? OrderType.TakeAwayPackage : OrderType.TakeAwayNoPackage,
                OrderItems = s.OrderItems.Select(t => new OrderItemCustomRepresenter(
                    t.Count,
                    t.Price,
                    t.ProductId,
                    t.Total,
                    t.IsTakeAway,
                    t.Product.Title,
                    "",
                    t.Product.PrintProductPropertyItem,
                    t.Created,
                    t.GroupNumber,
                    t.OrderId,
                    t.WorkerId,
                    t.OrderItemState,
                    default(RemovedOrderItemState),
                    t.Id,
                    1))
            }).FirstOrDefaultAsync();

            if (dbOrder != null)
            {
                return Result<KioskOrderCreatedDto>.CreateSuccess(dbOrder);
            }
            _dbContext.MakeSynacble = false;

            var order_type = (OrderType)kioskOrderDto.OrderType;

            if (!order_type.HasFlag(OrderType.TakeAway))
            {
                return Result<KioskOrderCreatedDto>.CreateFail("Ordertype is not a kiosk");
            }

            var paymentMethod = await _dbContext.PaymentMethods.FirstOrDefaultAsync(t => t.GuidId == "C4AAD2B3-8D99-4BD2-9647-8806136556CF");
            var now = DateTime.Now;
            var orderNumber = await _orderNumberProviderService.GetOrderNumber(OrderType.TakeAway);
            var itemsTotal = kioskOrderDto.Items.Sum(t => t.Price * t.Quantity);
            Order order = new()
            {
                Created = now,
                CompId = kioskOrderDto.IpAddress,
                ItemTotal = itemsTotal,
                Total = itemsTotal,
                OrderStatus = OrderStatus.Open,
                OrderType = order_type,
                OrderNumber = orderNumber,
                OrderPayments = new List<OrderPayment>()
                {
                    new OrderPayment(){ PaymentMethodId = paymentMethod.Id, PaymentAmount = itemsTotal}
                },
                IdempotencyId = kioskOrderDto.IdempotencyId,
                ExternalPaymentStatus = ExternalPaymentStatus.NotStarted
            };
            order.Complete(default);
            order.AddKitchenComment(kioskOrderDto.Comment);

            await HandleItems(kioskOrderDto.Items, order);

            _dbContext.Add(order);
            await _dbContext.SaveChangesAsync();

            var res = await _warehouseStockService.ReserveProductsAsync(order.OrderItems.Select(t => new StockModel(t)), Enumerable.Empty<StockModel>(), true);

            _dbContext.MakeSynacble = true;

            return Result<KioskOrderCreatedDto>.CreateSuccess(new KioskOrderCreatedDto
            {
                CreatedAt = order.Created,
                Id = order.Id,
                OrderNumber = order.OrderNumber,
                OrderType = order.OrderType.HasFlag(OrderType.TakeAwayPackage) ? OrderType.TakeAwayPackage : OrderType.TakeAwayNoPackage,
                OrderItems = order.OrderItems.Select(t => t.FromOrderItem(t.Product?.Title, t.Product?.PrintProductPropertyItem ?? PrintProductPropertyItem.kitchen))
            });
        }

        private async Task HandleItems(IEnumerable<KioskOrderItemDto> kioskOrderItemDtos, Order order)
        {
            order.OrderItems = new List<OrderItem>();
            foreach (var item in kioskOrderItemDtos)
            {
                var dbProduct = await _dbContext.Products.FindAsync(item.ProductId);
                var orderItem = new OrderItem
                {
                    ProductId = dbProduct.Id,
                    Count = item.Quantity,
                    Price = item.Price,
                    Total = item.Price * item.Quantity,
                    Created = DateTime.Now,
                    GroupNumber = 1,
                    SelfPrice = dbProduct.SelfPrice,
                    RecipeSnapshootId = await _dbContext.GetActiveRecipeSnapshootId(item.ProductId),
                    Labels = Array.Empty<string>(),
                };
                order.OrderItems.Add(orderItem);
            }
            await _dbContext.SetOrderItemsSelfPriceAndRecipeSnapshotId(order.OrderItems);
        }

        public async Task InitializeOrderWithQuavono(string evnovikOrderId, string quavonoOrderId, string checkoutUrl, string shortLink, string otp, int synchronizationOrderId, int orderId)
        {
            var order = await _dbContext.Orders.FindAsync(orderId);
            order.ArticulId = synchronizationOrderId;
            var orderQuavono = await _dbContext.QuavonoOrders.FirstOrDefaultAsync(t => t.OrderId == orderId);
            if (orderQuavono == null)
            {
                orderQuavono = new QuavonoOrder();
            }
            orderQuavono.EvnovikOrderId = evnovikOrderId;
            orderQuavono.OrderId = order.Id;
            orderQuavono.CheckoutUrl = checkoutUrl;
            orderQuavono.ShortLink = shortLink;
            orderQuavono.OTP = otp;

            if (orderQuavono.Id == 0)
            {
                _dbContext.QuavonoOrders.Add(orderQuavono);
            }
            await _dbContext.SaveChangesAsync();
        }

        public async Task OrderSuccessfullyPayed(int orderId, int paymentId, string paymentSystem, string cardType, DateTime paymentTime)
        {
            var order = await _dbContext.Orders.FindAsync(orderId);
            order.ExternalPaymentStatus = ExternalPaymentStatus.Confirmed;
            order.OrderStatus = OrderStatus.Completed;
            var orderQuavono = await _dbContext.QuavonoOrders.FirstOrDefaultAsync(t => t.OrderId == order.Id);
            orderQuavono.PaymentId = paymentId;
            orderQuavono.PaymentSystem = paymentSystem;
            orderQuavono.CardType = cardType;
            orderQuavono.PermormTime = paymentTime;
            await _dbContext.SaveChangesAsync();
        }
    }
}
