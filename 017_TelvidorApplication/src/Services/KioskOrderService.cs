/*
 * Creates kiosk take-away orders and then follows them through payment, fulfilment and
 * cancellation. CreateOrder is idempotent by IdempotencyId. It prices items from the product
 * catalog, saves an Order together with a KioskOrder row and reserves warehouse stock. Later calls
 * record the Quavono order data and payment attempts, move the KioskOrder from Created to Paid,
 * Fulfilled or Canceled, and list orders that are due for reconciliation. All methods share one
 * DbContext, and each commits its own tracked changes with SaveChangesAsync. CancelUnpaid releases
 * the stock that CreateOrder reserved.
 */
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
    /// <summary>
    /// MarkPaid and CancelUnpaid act only on a KioskOrder still in Created, so a paid order cannot
    /// be canceled and a canceled order cannot be paid through them.
    /// </summary>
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

        /// <summary>
        /// A request whose IdempotencyId already exists on an Order returns that stored order
        /// instead of creating a second one. A fail result is returned only when the requested type
        /// lacks the TakeAway flag.
        /// </summary>
        public async Task<Result<KioskOrderCreatedDto>> CreateOrder(KioskOrderDto kioskOrderDto)
        {
            // The projection reduces the stored flags to two values: TakeAwayPackage if that flag
            // is set, otherwise TakeAwayNoPackage. The same mapping is used in the fresh response
            // and in GetOrder.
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
            // The flag stays false from here until stock has been reserved, and is set back to
            // true just before the success result.
            _dbContext.MakeSynacble = false;

            // The integer from the DTO is cast to the flags enum, so any combination that includes
            // the TakeAway bit passes the check.
            var order_type = (OrderType)kioskOrderDto.OrderType;

            if (!order_type.HasFlag(OrderType.TakeAway))
            {
                return Result<KioskOrderCreatedDto>.CreateFail("Ordertype is not a kiosk");
            }

            // The single payment line uses the payment method found by this fixed GuidId. If no
            // row matches, paymentMethod is null and building the payment throws.
            var paymentMethod = await _dbContext.PaymentMethods.FirstOrDefaultAsync(t => t.GuidId == "C4AAD2B3-8D99-4BD2-9647-8806136556CF");
            var now = DateTime.Now;
            // The number is always requested for plain TakeAway, whether or not the order is
            // packaged.
            var orderNumber = await _orderNumberProviderService.GetOrderNumber(OrderType.TakeAway);
            // This total comes from client-sent prices and is only provisional; it is replaced
            // once HandleItems has priced the items from the catalog.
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

            // HandleItems replaces OrderItems with one item per DTO entry, priced from the
            // database.
            await HandleItems(kioskOrderDto.Items, order);
            // The totals and the payment are those of the items, which carry the catalog prices.
            order.ItemTotal = order.Total = order.OrderPayments.First().PaymentAmount = order.OrderItems.Sum(t => t.Total);

            // The Order and its KioskOrder (state Created, same IdempotencyId) are added together,
            // so the single SaveChangesAsync below writes both or neither.
            _dbContext.Add(order);
            _dbContext.KioskOrders.Add(new KioskOrder
            {
                Order = order,
                IdempotencyId = kioskOrderDto.IdempotencyId,
                State = KioskOrderState.Created,
                CreatedAt = now
            });
            // The order is committed before the stock call, so the reservation works with items
            // that are already saved.
            await _dbContext.SaveChangesAsync();

            // The first sequence lists the quantities to reserve and the second the quantities to
            // release. CancelUnpaid passes them the other way round.
            var res = await _warehouseStockService.ReserveProductsAsync(order.OrderItems.Select(t => new StockModel(t)), Enumerable.Empty<StockModel>(), true);

            _dbContext.MakeSynacble = true;

            // The response is built from the in-memory order. A missing Product falls back to a
            // null title and kitchen printing.
            return Result<KioskOrderCreatedDto>.CreateSuccess(new KioskOrderCreatedDto
            {
                CreatedAt = order.Created,
                Id = order.Id,
                OrderNumber = order.OrderNumber,
                OrderType = order.OrderType.HasFlag(OrderType.TakeAwayPackage) ? OrderType.TakeAwayPackage : OrderType.TakeAwayNoPackage,
                OrderItems = order.OrderItems.Select(t => t.FromOrderItem(t.Product?.Title, t.Product?.PrintProductPropertyItem ?? PrintProductPropertyItem.kitchen))
            });
        }

        /// <summary>
        /// Each DTO entry becomes its own OrderItem, so a repeated ProductId gives separate lines.
        /// FindAsync returns null for an unknown id, and reading dbProduct.Id then throws.
        /// </summary>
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
                    Price = dbProduct.Price,
                    Total = dbProduct.Price * item.Quantity,
                    Created = DateTime.Now,
                    GroupNumber = 1,
                    SelfPrice = dbProduct.SelfPrice,
                    RecipeSnapshootId = await _dbContext.GetActiveRecipeSnapshootId(item.ProductId),
                    Labels = Array.Empty<string>(),
                };
                order.OrderItems.Add(orderItem);
            }
            // This runs once over the whole list after the loop, on top of the per-item SelfPrice
            // and recipe snapshot id already assigned.
            await _dbContext.SetOrderItemsSelfPriceAndRecipeSnapshotId(order.OrderItems);
        }

        /// <summary>
        /// Creates or updates the one QuavonoOrder row for the order, including the OTP, and stores
        /// synchronizationOrderId on the order's ArticulId. An unknown orderId gives a null order
        /// and throws.
        /// </summary>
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
            orderQuavono.QuavonoOrderId = quavonoOrderId;
            orderQuavono.OrderId = order.Id;
            orderQuavono.CheckoutUrl = checkoutUrl;
            orderQuavono.ShortLink = shortLink;
            orderQuavono.OTP = otp;

            // Id 0 marks a row created above that has not been saved yet; only such a row needs
            // Add.
            if (orderQuavono.Id == 0)
            {
                _dbContext.QuavonoOrders.Add(orderQuavono);
            }
            await _dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Marks the Order as confirmed and Completed and copies the payment details onto its
        /// QuavonoOrder. The KioskOrder state is left unchanged. If no QuavonoOrder row exists,
        /// orderQuavono is null and the assignments throw.
        /// </summary>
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

        /// <summary>
        /// The lookup goes through KioskOrders, while CreateOrder checks Orders. The int?
        /// projection makes "not found" null rather than 0.
        /// </summary>
        public async Task<KioskOrderCreatedDto> FindByIdempotencyId(string idempotencyId)
        {
            var orderId = await _dbContext.KioskOrders.Where(t => t.IdempotencyId == idempotencyId)
                .Select(t => (int?)t.OrderId).FirstOrDefaultAsync();
            return orderId == null ? null : await GetOrder(orderId.Value);
        }

        /// <summary>
        /// A read-only snapshot with no tracking. Unlike the CreateOrder responses, it includes
        /// Total, State, PaymentUncertain and HasQuavonoOrder.
        /// </summary>
        public async Task<KioskOrderCreatedDto> GetOrder(int orderId)
        {
            var order = await _dbContext.Orders
                .Include(t => t.OrderItems).ThenInclude(t => t.Product)
                .AsNoTracking()
                .FirstOrDefaultAsync(t => t.Id == orderId);
            if (order == null)
                return null;

            // An order without a KioskOrder row is reported as Created with no uncertain payment.
            var kioskOrder = await _dbContext.KioskOrders.AsNoTracking().FirstOrDefaultAsync(t => t.OrderId == orderId);
            return new KioskOrderCreatedDto
            {
                CreatedAt = order.Created,
                Id = order.Id,
                OrderNumber = order.OrderNumber,
                Total = order.Total,
                OrderType = order.OrderType.HasFlag(OrderType.TakeAwayPackage) ? OrderType.TakeAwayPackage : OrderType.TakeAwayNoPackage,
                OrderItems = order.OrderItems.Select(t => t.FromOrderItem(t.Product?.Title, t.Product?.PrintProductPropertyItem ?? PrintProductPropertyItem.kitchen)).ToList(),
                State = kioskOrder?.State ?? KioskOrderState.Created,
                PaymentUncertain = kioskOrder?.PaymentUncertain ?? false,
                HasQuavonoOrder = await _dbContext.QuavonoOrders.AnyAsync(t => t.OrderId == orderId)
            };
        }

        /// <summary>
        /// Returns null when no QuavonoOrder has this EvnovikOrderId.
        /// </summary>
        public async Task<int?> FindOrderIdByEvnovikOrderId(string evnovikOrderId)
        {
            return await _dbContext.QuavonoOrders.Where(t => t.EvnovikOrderId == evnovikOrderId)
                .Select(t => (int?)t.OrderId).FirstOrDefaultAsync();
        }

        /// <summary>
        /// A Created row can match both the uncertain and the cancel condition, but it is returned
        /// only once. All cutoffs are strict, so a timestamp equal to its cutoff is not yet due.
        /// </summary>
        public async Task<IEnumerable<KioskOrderReconcileItem>> GetForReconcile(DateTime paidBefore, DateTime uncertainBefore, DateTime cancelBefore)
        {
            // Paid orders wait to be fulfilled, unresolved payment attempts wait to be checked and
            // unpaid orders wait to be canceled; each only after its delay has passed.
            return await _dbContext.KioskOrders
                .Where(t => (t.State == KioskOrderState.Paid && t.PaidAt < paidBefore)
                            || (t.State == KioskOrderState.Created && t.PaymentUncertain && t.LastPaymentAttemptAt < uncertainBefore)
                            || (t.State == KioskOrderState.Created && t.CreatedAt < cancelBefore))
                .Select(t => new KioskOrderReconcileItem
                {
                    OrderId = t.OrderId,
                    State = t.State,
                    PaymentUncertain = t.PaymentUncertain,
                    HasQuavonoOrder = _dbContext.QuavonoOrders.Any(q => q.OrderId == t.OrderId),
                    CreatedAt = t.CreatedAt
                }).ToListAsync();
        }

        /// <summary>
        /// Unlike InitializeOrderWithQuavono, this leaves OTP untouched on an existing row. A new
        /// row is added at once with its OrderId set.
        /// </summary>
        public async Task SaveQuavonoOrder(int orderId, string evnovikOrderId, string quavonoOrderId, string checkoutUrl, string shortLink, int synchronizationOrderId)
        {
            var order = await _dbContext.Orders.FindAsync(orderId);
            order.ArticulId = synchronizationOrderId;
            var orderQuavono = await _dbContext.QuavonoOrders.FirstOrDefaultAsync(t => t.OrderId == orderId);
            if (orderQuavono == null)
            {
                orderQuavono = new QuavonoOrder { OrderId = orderId };
                _dbContext.QuavonoOrders.Add(orderQuavono);
            }
            orderQuavono.EvnovikOrderId = evnovikOrderId;
            orderQuavono.QuavonoOrderId = quavonoOrderId;
            orderQuavono.CheckoutUrl = checkoutUrl;
            orderQuavono.ShortLink = shortLink;
            await _dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// FirstAsync throws if the order has no KioskOrder. The timestamp set here is what
        /// GetForReconcile compares with uncertainBefore.
        /// </summary>
        public async Task MarkPaymentAttempt(int orderId, string otp)
        {
            var kioskOrder = await _dbContext.KioskOrders.FirstAsync(t => t.OrderId == orderId);
            kioskOrder.PaymentUncertain = true;
            kioskOrder.LastPaymentAttemptAt = DateTime.Now;
            var orderQuavono = await _dbContext.QuavonoOrders.FirstOrDefaultAsync(t => t.OrderId == orderId);
            // The OTP is kept only when a QuavonoOrder row already exists; otherwise it is
            // dropped.
            if (orderQuavono != null)
                orderQuavono.OTP = otp;
            await _dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Clears the uncertain flag but leaves the state Created, so the order can still be
        /// canceled once it is older than cancelBefore.
        /// </summary>
        public async Task MarkPaymentDeclined(int orderId)
        {
            var kioskOrder = await _dbContext.KioskOrders.FirstAsync(t => t.OrderId == orderId);
            kioskOrder.PaymentUncertain = false;
            await _dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Returns false without changes unless the state is Created, so a repeated confirmation or
        /// a payment after cancellation has no effect. OrderStatus is left unchanged here;
        /// MarkFulfilled sets it to Completed.
        /// </summary>
        public async Task<bool> MarkPaid(int orderId, KioskPaymentInfo payment)
        {
            var kioskOrder = await _dbContext.KioskOrders.FirstAsync(t => t.OrderId == orderId);
            if (kioskOrder.State != KioskOrderState.Created)
                return false;

            kioskOrder.State = KioskOrderState.Paid;
            kioskOrder.PaymentUncertain = false;
            // PaidAt is the time GetForReconcile compares with paidBefore to pick orders waiting
            // to be fulfilled.
            kioskOrder.PaidAt = DateTime.Now;

            var order = await _dbContext.Orders.FindAsync(orderId);
            order.ExternalPaymentStatus = ExternalPaymentStatus.Confirmed;

            var orderQuavono = await _dbContext.QuavonoOrders.FirstOrDefaultAsync(t => t.OrderId == orderId);
            if (orderQuavono != null)
            {
                orderQuavono.Status = payment.Status;
                orderQuavono.PaymentSystem = payment.PaymentSystem;
                orderQuavono.Transaction = payment.Transaction;
                // A missing payment time is stored as DateTime.MinValue.
                orderQuavono.PermormTime = payment.PaymentTime ?? DateTime.MinValue;
            }
            await _dbContext.SaveChangesAsync();
            return true;
        }

        /// <summary>
        /// There is no state check, so this sets Fulfilled and Completed from any state.
        /// </summary>
        public async Task MarkFulfilled(int orderId)
        {
            var kioskOrder = await _dbContext.KioskOrders.FirstAsync(t => t.OrderId == orderId);
            kioskOrder.State = KioskOrderState.Fulfilled;
            kioskOrder.FulfilledAt = DateTime.Now;
            var order = await _dbContext.Orders.FindAsync(orderId);
            order.OrderStatus = OrderStatus.Completed;
            await _dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Does nothing unless the KioskOrder is still Created. The items are loaded with Include
        /// because the stock release below is built from them.
        /// </summary>
        public async Task CancelUnpaid(int orderId, string comment)
        {
            var kioskOrder = await _dbContext.KioskOrders.FirstAsync(t => t.OrderId == orderId);
            if (kioskOrder.State != KioskOrderState.Created)
                return;

            kioskOrder.State = KioskOrderState.Canceled;
            kioskOrder.CanceledAt = DateTime.Now;
            var order = await _dbContext.Orders.Include(t => t.OrderItems).FirstAsync(t => t.Id == orderId);
            order.Cancel(comment: comment);
            order.ExternalPaymentStatus = ExternalPaymentStatus.Canceled;
            // The cancellation is committed before the stock release.
            await _dbContext.SaveChangesAsync();

            // The stock reserved when the order was created is given back.
            await _warehouseStockService.ReserveProductsAsync(Enumerable.Empty<StockModel>(), order.OrderItems.Select(t => new StockModel(t)), true);
        }
    }
}
