/*
 * Checks, through the server's own services, how order totals, payments and shift bookings are
 * computed and stored. Each test seeds its own products and, where a shift matters, its own worker
 * and shift with AppData, drives the order services in fresh scopes, then reads the stored rows
 * back through a new context. Creation is checked for service percent, discount and delivery;
 * completion for balancing the first payment, closing into the open shift, refusing a second close
 * and booking corrections for orders of a closed shift; the kiosk path for its pricing.
 */
using Microsoft.EntityFrameworkCore;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.Tests.Server;
using Xunit;

namespace TelviDor.Tests.Application
{
    /// <summary>Order totals as IOrderCreateService and IOrderCompleteService work them out and store them.</summary>
    [Collection("server")]
    public class OrderTotalsTests
    {
        /// <summary>
        /// Services of the ServerFixture that xUnit hands to each test of the "server" collection;
        /// tests in one collection run one after another.
        /// </summary>
        private readonly IServiceProvider _services;
        public OrderTotalsTests(ServerFixture fixture) => _services = fixture.Services;

        // Service percent only on flagged, not taken-away items; the percent discount is taken from
        // items plus service; delivery is added undiscounted.
        [Fact]
        public async Task CreateOrder_ServicePercentOnEligibleItems_PercentDiscountOnItemsAndService_DeliveryUndiscounted()
        {
            // Both products are service-eligible by default; the cheaper one is sent twice, once
            // taken away and once without service percent, leaving only the two hall units (200)
            // in the service base.
            var hall = await _services.AddProduct(100m);
            var other = await _services.AddProduct(50m);
            var response = await _services.CreateOrder(new CreateOrderDto
            {
                WorkerId = await _services.AdminId(), OrderType = OrderType.TakeAway, ServicePercentage = 10, DiscountPercent = 10,
                DeliverPrice = 30, DeliveryPriceIncluded = true,
                OrderItems = new[] { AppData.Item(hall, 2), AppData.Item(other, 1, takeAway: true), AppData.Item(other, 1, servicePercent: false) }
            });

            // items 300; service 10% of 200 = 20; discount 10% of 320 = 32; total 320 + 30 - 32.
            var stored = await _services.Db(db => db.Orders.Include(t => t.OrderItems).FirstAsync(t => t.Id == response.OrderId));
            // ItemTotal holds the items alone (300), without the 20 of service or the 30 of
            // delivery; Total is 300 + 20 + 30 - 32 = 318.
            Assert.Equal((300m, 32m, 318m), (stored.ItemTotal, stored.TotalDiscount, stored.Total));
            Assert.Equal(318m, response.Total);
            // Two lines of the same product stay separate rows rather than being merged.
            Assert.Equal(3, stored.OrderItems.Count);
            // This line was sent with UseInServicePercentage true, so the service clears the flag
            // for a taken-away item when storing it.
            Assert.False(stored.OrderItems.Single(t => t.IsTakeAway).UseInServicePercentage);
        }

        // Completion recomputes the totals (a fixed discount amount here) and gives the whole gap
        // between payments and total to the first payment.
        [Fact]
        public async Task CompleteOrder_FixedDiscount_BalancesFirstPayment_ClosesIntoTheOpenShift()
        {
            // A shift of the worker's own is needed because completion attaches the order to it,
            // which is checked below.
            var (workerId, shiftId) = await _services.OpenShiftOfNewWorker();
            var product = await _services.AddProduct(40m);
            var cash = await _services.MethodId(AppData.Cash);
            // Items 3 x 40 = 120 less the fixed 15 give 105, while only 50 is paid in cash.
            var created = await _services.CreateOrder(new CreateOrderDto
            {
                WorkerId = workerId, OrderType = OrderType.TakeAway, DiscountAmount = 15,
                OrderItems = new[] { AppData.Item(product, 3) }, OrderPayments = new[] { AppData.Pay(cash, 50m) }
            });

            var completed = await _services.Use<IOrderCompleteService, Result<CompleteOrderResponse>>(s => s.CompleteOrder(created.OrderId, workerId));

            Assert.True(completed.IsSuccess, completed.Message);
            // DiscountTotal is the fixed amount exactly as sent.
            Assert.Equal((105m, 15m), (completed.Value.Total, completed.Value.DiscountTotal));
            var order = await _services.Db(db => db.Orders.Include(t => t.OrderPayments).FirstAsync(t => t.Id == created.OrderId));
            // The single payment is raised by the whole gap of 55, from 50 to 105.
            Assert.Equal(105m, order.OrderPayments.Single().PaymentAmount);
            // WorkerShiftId is the shift opened above and WorkerCloseId the completing worker.
            Assert.Equal((OrderStatus.Completed, shiftId, workerId), (order.OrderStatus, order.WorkerShiftId, order.WorkerCloseId));

            // A closed order is not completed twice.
            var again = await _services.Use<IOrderCompleteService, Result<CompleteOrderResponse>>(s => s.CompleteOrder(created.OrderId, workerId));
            // The second call answers with the already-closed error code instead of completing
            // again.
            Assert.Equal(TelviDor.Shared.Constants.CannotUpdateOrCloseOrderOrderAlreadyClosed, again.ErrorCode);
        }

        // The change handed back counts against the payments when the first payment is balanced.
        [Fact]
        public async Task CompleteOrder_WithChange_BalancesFirstPaymentNetOfTheChange()
        {
            var (workerId, _) = await _services.OpenShiftOfNewWorker();
            var product = await _services.AddProduct(40m);
            var cash = await _services.MethodId(AppData.Cash);
            // Same order as above (total 105), but 150 is paid with 40 handed back.
            var created = await _services.CreateOrder(new CreateOrderDto
            {
                WorkerId = workerId, OrderType = OrderType.TakeAway, DiscountAmount = 15, Change = 40,
                OrderItems = new[] { AppData.Item(product, 3) }, OrderPayments = new[] { AppData.Pay(cash, 150m) }
            });

            var completed = await _services.Use<IOrderCompleteService, Result<CompleteOrderResponse>>(s => s.CompleteOrder(created.OrderId, workerId));

            // Total 105; 150 paid less 40 change is 110, so the payment drops by 5 to 145.
            Assert.True(completed.IsSuccess, completed.Message);
            var order = await _services.Db(db => db.Orders.Include(t => t.OrderPayments).FirstAsync(t => t.Id == created.OrderId));
            // After balancing, 145 paid less 40 change equals the total 105; Change itself is kept
            // as sent.
            Assert.Equal((145m, 40m), (order.OrderPayments.Single().PaymentAmount, order.Change));
        }

        // Completed in a new shift, an order of a closed shift books the difference of its cash net
        // of change: nothing when cash and change stay, an income when the payment is raised.
        [Fact]
        public async Task CompleteOrder_OfAClosedShift_BooksTheDifferenceNetOfTheChange()
        {
            var (workerId, closedShift) = await _services.OpenShiftOfNewWorker();
            var product = await _services.AddProduct(40m);
            var cash = await _services.MethodId(AppData.Cash);
            // Each order is 3 x 40 = 120 with no discount; only the cash paid and the change
            // differ.
            Task<IOrderResponse> Create(decimal paid, decimal change) => _services.CreateOrder(new CreateOrderDto
            {
                WorkerId = workerId, OrderType = OrderType.TakeAway, Change = change,
                OrderItems = new[] { AppData.Item(product, 3) }, OrderPayments = new[] { AppData.Pay(cash, paid) }
            });
            // 150 paid less 30 change is 120, already equal to the total.
            var withChange = await Create(150m, 30m);
            // 100 paid against 120 leaves a gap of 20.
            var underpaid = await Create(100m, 0m);
            // ExecuteUpdateAsync writes straight to the database without loading rows; the two
            // orders are placed in the worker's first shift, which the next line closes.
            await _services.Db(db => db.Orders.Where(t => t.Id == withChange.OrderId || t.Id == underpaid.OrderId).ExecuteUpdateAsync(s => s.SetProperty(t => t.WorkerShiftId, closedShift)));
            await _services.Db(db => db.WorkerShifts.Where(t => t.Id == closedShift).ExecuteUpdateAsync(s => s.SetProperty(t => t.Closed, DateTime.Now)));
            var terminal = await _services.Add(new Terminal { Title = "T", Token = Guid.NewGuid().ToString(), IsActive = true });
            // A second shift for the same worker, opened on a new terminal; completions below book
            // into it.
            var newShift = (await _services.Use<IShiftService, Result<ActiveShiftDto>>(s => s.OpenWorkerShift(workerId, terminal.Token, 0m))).Value.Id;

            foreach (var id in new[] { withChange.OrderId, underpaid.OrderId })
            {
                // Completing the underpaid order raises its payment to 120, and that raise is what
                // gets booked.
                var completed = await _services.Use<IOrderCompleteService, Result<CompleteOrderResponse>>(s => s.CompleteOrder(id, workerId));
                Assert.True(completed.IsSuccess, completed.Message);
            }

            // Corrections are selected by the shift they come from, the closed one, not by the
            // shift they are booked into.
            var corrections = await _services.Db(db => db.AccountTransactions.Where(t => t.FromWorkerShiftId == closedShift)
                .Select(t => new { t.TransactionModelId, t.TransactionType, t.Amount, t.WorkerShiftId }).ToListAsync());
            // Exactly one row: the order whose cash net of change already matched its total booked
            // nothing.
            var raised = Assert.Single(corrections);
            // The income of 20 names the order as TransactionModelId and is booked into the new
            // shift.
            Assert.Equal((underpaid.OrderId, PaymentTransactionType.OrderCorrectionIncome, 20m, newShift), (raised.TransactionModelId, raised.TransactionType, raised.Amount, raised.WorkerShiftId));
        }

        // A kiosk order is charged the catalog price of its products, whatever unit price the kiosk sends.
        [Fact]
        public async Task KioskOrder_ItemsTotalAndPayment_TakeTheCatalogPrice()
        {
            var product = await _services.AddProduct(40m);
            // The kiosk sends a unit price of 1 and no payments at all.
            var created = await _services.Use<IKioskOrderService, Result<KioskOrderCreatedDto>>(s => s.CreateOrder(new KioskOrderDto
            {
                IdempotencyId = Guid.NewGuid().ToString(), OrderType = (int)OrderType.KioskTakeAway,
                Items = new[] { new KioskOrderItemDto { ProductId = product.Id, Price = 1m, Quantity = 3 } }
            }));

            Assert.True(created.IsSuccess, created.Message);
            var order = await _services.Db(db => db.Orders.Include(t => t.OrderItems).Include(t => t.OrderPayments).FirstAsync(t => t.Id == created.Value.Id));
            // Price 40 is the catalog price, and the line total 3 x 40 = 120 ignores the sent
            // price of 1.
            Assert.Equal((40m, 120m), (order.OrderItems.Single().Price, order.OrderItems.Single().Total));
            // The service creates a single payment of the full 120 by itself.
            Assert.Equal((120m, 120m, 120m), (order.ItemTotal, order.Total, order.OrderPayments.Single().PaymentAmount));
        }
    }
}
