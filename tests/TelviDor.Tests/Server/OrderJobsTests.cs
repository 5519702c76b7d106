/*
 * Tests drive OrderController, OrderV3Controller, WorkerPersonalOrderController, ShiftController,
 * DebtController and ApplicationSettingController through fixture.Call. Data is set up with the
 * NewMenu and NewOrder helpers, each in its own context, and read back with Load. Each test
 * asserts on the controller's answer, the stored state, or what a local recorder was sent. DorroRa
 * and Kitchen are local classes that record what they are sent. Cloud and LocalHost answer
 * outgoing requests with fixed or echoed JSON. The database is shared with the rest of the
 * collection, so tests look for their own rows by id and undo shifts and settings they open in
 * finally blocks.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Request;
using TelviDor.Shared.Responses;
using TelviDor.Tests.Application;
using TelviDor.WebApi.Controllers;
using TelviDor.WebApi.Services.Http;
using TelviDor.WebApi.WebSocketClient;
using Xunit;

namespace TelviDor.Tests.Server
{
    // The order and payment jobs of the 009 client, through the controllers as the
    // server builds them (their HTTP routes are refused while the licence is expired). Each test
    // makes its own hall, tables and products; the seeded admin (id 1) is the logged-in worker.
    [Collection("server")]
    public class OrderJobsTests(ServerFixture fixture)
    {
        /// <summary>
        /// Table holds the orders, and FreeTable is left empty for the transfer test. Soup is
        /// priced 100 and Tea 30.
        /// </summary>
        private record Menu(int Table, int FreeTable, int Soup, int Tea);

        /// <summary>
        /// This only works for results that are ObjectResult with a payload of type T; anything
        /// else throws an InvalidCastException.
        /// </summary>
        private static T Value<T>(IActionResult result) => (T)((ObjectResult)result).Value;

        /// <summary>
        /// A fresh hall, two tables, a warehouse, a category and two products are created per call.
        /// They are found only by the ids returned, so other tests' data cannot interfere.
        /// </summary>
        private Task<Menu> NewMenu() => fixture.Services.Db(async db =>
        {
            // Six hex characters from a new Guid make the titles distinct between calls.
            var name = Guid.NewGuid().ToString("N")[..6];
            var warehouse = new Warehouse { Title = "W " + name };
            var category = new ProductCategory { Title = "C " + name, InSale = true };
            var hall = new Hall { Title = "H " + name, Percent = 10, IsActive = true };
            var tables = new[] { new TableModel { Title = "T1 " + name, Hall = hall, IsActive = true }, new TableModel { Title = "T2 " + name, Hall = hall, IsActive = true } };
            var soup = new Product { Title = "Soup " + name, Price = 100, InSale = true, ProductCategory = category, Warehouse = warehouse, UseInServicePercentage = true };
            var tea = new Product { Title = "Tea " + name, Price = 30, InSale = true, ProductCategory = category, Warehouse = warehouse, UseInServicePercentage = true };
            // The hall, warehouse and category are not added explicitly; they are saved through
            // the navigations of the tables and products.
            db.AddRange(tables);
            db.AddRange(soup, tea);
            await db.SaveChangesAsync();
            // The ids are read after SaveChangesAsync, once the database has assigned them.
            return new Menu(tables[0].Id, tables[1].Id, soup.Id, tea.Id);
        });

        // An order as the desktop leaves it: open (Closed = MinValue) unless closed is given.
        private Task<Order> NewOrder(OrderType type, int product, decimal count, int? table = null, DateTime closed = default, Action<Order> more = null) => fixture.Services.Db(async db =>
        {
            // Amounts are always 100 × count, whatever the product's own price. For example, count
            // 2 gives an ItemTotal, Total and line Total of 200, even for tea.
            var order = new Order
            {
                OrderType = type, TableModelId = table, Created = DateTime.Now, Closed = closed, WorkerCreateId = 1, WaiterId = 1,
                OrderNumber = "T" + Random.Shared.Next(100000), ItemTotal = 100 * count, Total = 100 * count,
                OrderItems = new List<OrderItem> { new() { ProductId = product, Count = count, Price = 100, Total = 100 * count, Created = DateTime.Now, GroupNumber = 1, UseInServicePercentage = true, Labels = new[] { "L-" + product } } }
            };
            // The callback runs before Add, so extra fields and payments are inserted in the same
            // save.
            more?.Invoke(order);
            db.Orders.Add(order);
            await db.SaveChangesAsync();
            return order;
        });

        /// <summary>
        /// The no-tracking read returns what is stored now, including items and payments, not an
        /// instance a context already holds.
        /// </summary>
        private Task<Order> Load(int id) => fixture.Services.Db(db => db.Orders.AsNoTracking().Include(t => t.OrderItems).Include(t => t.OrderPayments).FirstAsync(t => t.Id == id));

        [Fact]
        public async Task AttachCourier_OnTheOfflineServer_GivesTheOrdersToTheCourier()
        {
            var menu = await NewMenu();
            var order = await NewOrder(OrderType.Delivery, menu.Tea, 1);

            // The seeded admin (id 1) is used as the courier.
            var result = await fixture.Call<OrderController, IActionResult>(c => c.AttachOrdersToCourier(new AttachingOrderToCourierRequest { OrderIds = new[] { order.Id }, CourierId = 1 }));

            Assert.IsType<OkObjectResult>(result);
            var attached = await Load(order.Id);
            Assert.Equal(1, attached.CourierId);
            // DeliverStart starting at DateTime.MinValue shows that attaching the courier set it.
            Assert.NotEqual(DateTime.MinValue, attached.DeliverStart);
        }

        [Fact]
        public async Task CourierHistory_ListsTheCallCentreOrders()
        {
            var menu = await NewMenu();
            // The random ArticulId, 900000 to 989999, lets the order be matched among other
            // call-centre orders.
            var order = await NewOrder(OrderType.CallCenter, menu.Tea, 1, more: o => o.ArticulId = 900000 + Random.Shared.Next(90000));

            // A page size of 1000 keeps the new order on the first page.
            var page = await fixture.Call<OrderController, PaginationObject<CallCenterOrderDTO>>(c => c.GetCallCenterOrders(1, 1000));

            Assert.Equal(order.ArticulId, Assert.Single(page.Items, t => t.OrderId == order.Id).ArticulId);
        }

        [Fact]
        public async Task TvItems_ListTheNotReadyOrdersOfTheAskedKinds()
        {
            var menu = await NewMenu();
            var order = await NewOrder(OrderType.TakeAway, menu.Tea, 2);

            // Only the takeaway flag is set, so the takeaway order must be listed; the second
            // request sets no flag and must leave it out.
            var takeAway = await fixture.Call<OrderController, IEnumerable<OrderedProductDto>>(c => c.GetNotReadyOrder(new GetNotReadyOrder { GetTakeAwayOrder = true }));
            var none = await fixture.Call<OrderController, IEnumerable<OrderedProductDto>>(c => c.GetNotReadyOrder(new GetNotReadyOrder()));

            // The count of 2 is the one NewOrder gave the single tea line.
            Assert.Equal(2, Assert.Single(Assert.Single(takeAway, t => t.OrderId == order.Id).NewCreatedItems).Count);
            Assert.DoesNotContain(none, t => t.OrderId == order.Id);
        }

        [Fact]
        public async Task SaveOrderPayments_StoresThePaymentsAndDropsTheCanceledOnes()
        {
            var menu = await NewMenu();
            // The 100 payment is saved with the order, so its id exists when it is read from the
            // returned entity.
            var order = await NewOrder(OrderType.TakeAway, menu.Tea, 1, more: o => o.OrderPayments = new List<OrderPayment> { new() { PaymentMethodId = 2, PaymentAmount = 100 } });
            var old = order.OrderPayments.Single().Id;

            var result = await fixture.Call<OrderV3Controller, IActionResult>(c => c.HandleOrderPayments(order.Id, new OrderPrepaymentRequest
            {
                OrderId = order.Id,
                Prepayments = new[] { new PaymentOrderDto { PaymentMethodId = 1, PaymentAmount = 60 }, new PaymentOrderDto { PaymentMethodId = 2, PaymentAmount = 40 } },
                DeletedPrepaymentsListId = new[] { old }
            }));

            // The payload is a Result whose IsSuccess is checked before the stored payments are
            // read.
            Assert.True(Value<Result>(result).IsSuccess);
            var payments = (await Load(order.Id)).OrderPayments.OrderBy(t => t.PaymentMethodId).Select(t => (t.PaymentMethodId, t.PaymentAmount, t.IsPrepay));
            // The old 100 payment is gone, and the two new ones are stored as payments rather than
            // prepayments; they are sorted by method id for the comparison.
            Assert.Equal(new[] { (1, 60m, false), (2, 40m, false) }, payments);
        }

        [Fact]
        public async Task PreCheque_GivesTheReceiptDataOfTheOrder()
        {
            var menu = await NewMenu();
            // Two soups at 100 each, plus a prepayment of 50, give the pre-cheque both a total and
            // a payment line.
            var order = await NewOrder(OrderType.Table, menu.Soup, 2, menu.Table, more: o => o.OrderPayments = new List<OrderPayment> { new() { PaymentMethodId = 1, PaymentAmount = 50, IsPrepay = true } });

            var result = await fixture.Call<OrderController, IActionResult>(c => c.GetPrintOrderDto(order.Id));

            var print = Value<Result<OrderPrintDto>>(result).Value;
            // The total of 200 is NewOrder's 100 × 2.
            Assert.Equal((200m, order.OrderNumber, menu.Table), (print.Total, print.OrderNumber, print.TableId));
            Assert.StartsWith("H ", print.HallTitle);
            var item = Assert.Single(print.OrderItems);
            Assert.Equal((2m, 200m), (item.Count, item.Total));
            Assert.StartsWith("Soup ", item.ProductItemDto.Title);
            Assert.Equal(50m, Assert.Single(print.Payments).PaymentAmount);
        }

        [Fact]
        public async Task TableChildOrders_AreTheOpenOrdersOnTheTable()
        {
            var menu = await NewMenu();
            var open = await NewOrder(OrderType.Table, menu.Soup, 1, menu.Table);
            // The second order on the same table is closed now, so only the first may be listed.
            await NewOrder(OrderType.Table, menu.Soup, 1, menu.Table, DateTime.Now);

            var children = await fixture.Call<OrderController, IEnumerable<TableModelDTO>>(c => c.GetActiveTablesForWorkerAll(menu.Table));

            // The single entry is the open order.
            Assert.Equal(open.Id, Assert.Single(children).OrderId);
        }

        [Fact]
        public async Task OrderLabels_GiveTheLabelsOfTheOrdersItems()
        {
            var menu = await NewMenu();
            var order = await NewOrder(OrderType.Table, menu.Soup, 1, menu.Table);

            var labels = Value<GetOrderLabelDto>(await fixture.Call<OrderController, IActionResult>(c => c.GetOrderLabels(order.Id)));

            // The expected label is the one NewOrder puts on every line, "L-" plus the product id.
            Assert.Equal(new[] { "L-" + menu.Soup }, Assert.Single(labels.AddedLabels).Labels);
        }

        [Fact]
        public async Task UnpaidCourierOrders_ListTheOnlineOrdersOfTheCourier()
        {
            var menu = await NewMenu();
            // The online order is given ArticulId 1 and courier 1, the admin.
            var order = await NewOrder(OrderType.Online, menu.Tea, 1, more: o => { o.ArticulId = 1; o.CourierId = 1; });

            var page = await fixture.Call<OrderController, PaginationObjectWithTotal<CallCenterOrderDTO>>(c => c.GetActiveOrdersWithCourier(1, 1000, 1));

            Assert.Equal(1, Assert.Single(page.Items, t => t.OrderId == order.Id).CourierId);
        }

        [Fact]
        public async Task ActiveTakeAwayDeliveryAndHallOrders_ListTheOpenOrdersOfEachKind()
        {
            var menu = await NewMenu();
            var takeAway = await NewOrder(OrderType.TakeAway, menu.Tea, 1);
            var delivery = await NewOrder(OrderType.Delivery, menu.Tea, 1);
            var hall = await NewOrder(OrderType.Table, menu.Soup, 1, menu.Table);

            var takeAways = await fixture.Call<OrderController, List<TakeAwayOrderDTO>>(c => c.GetTakeAwayOrders());
            var deliveries = await fixture.Call<OrderController, List<DeliverOrderDTO>>(c => c.GetDeliverOrders());
            var halls = await fixture.Call<OrderController, IEnumerable<HallOrderDTO>>(c => c.GetHallOrdersAsync());

            Assert.Contains(takeAways, t => t.OrderId == takeAway.Id);
            Assert.Contains(deliveries, t => t.OrderId == delivery.Id);
            Assert.Contains(halls, t => t.OrderId == hall.Id);
            // The takeaway order is not a hall order, so the hall list leaves it out.
            Assert.DoesNotContain(halls, t => t.OrderId == takeAway.Id);
        }

        [Fact]
        public async Task ServicePercentage_RecomputesTheTotal_AndCancellingThePreChequeUnlocksTheOrder()
        {
            var menu = await NewMenu();
            // The order starts with its pre-cheque printed, and NewOrder stores a total of 200.
            var order = await NewOrder(OrderType.Table, menu.Soup, 2, menu.Table, more: o => o.ChequePrinted = true);

            Assert.IsType<OkObjectResult>(await fixture.Call<OrderV3Controller, IActionResult>(c => c.SetServicePercentage(order.Id, new SetServicePercentageDto { ServicePercentage = 15 })));
            // A 15% service charge on 200 gives 200 + 30 = 230.
            Assert.Equal((15m, 230m), ((await Load(order.Id)).ServicePercentage, (await Load(order.Id)).Total));

            // The flag is set straight in the database, so the cancel starts from a printed
            // pre-cheque whatever the previous call stored.
            await fixture.Services.Db(db => db.Orders.Where(t => t.Id == order.Id).ExecuteUpdateAsync(s => s.SetProperty(t => t.ChequePrinted, true)));
            Assert.IsType<OkObjectResult>(await fixture.Call<OrderV3Controller, IActionResult>(c => c.CancelPrecheque(order.Id)));
            Assert.False((await Load(order.Id)).ChequePrinted);
        }

        [Fact]
        public async Task QuavonoSms_ForAnOrderWithoutAQuavonoPayment_IsRefused()
        {
            var menu = await NewMenu();
            var order = await NewOrder(OrderType.TakeAway, menu.Tea, 1);

            // The order has only the NewOrder line and no payment at all, so it has no Quavono
            // payment either.
            var result = await fixture.Call<OrderV3Controller, IActionResult>(c => c.SendQuavonoSms(order.Id));

            Assert.IsType<BadRequestObjectResult>(result);
            // The refusal carries the Quavono error code in its Result payload.
            Assert.Equal(Constants.QuavonoError, Value<Result>(result).ErrorCode);
        }

        [Fact]
        public async Task TransferToAFreeTable_OpensATableOrderThere()
        {
            var menu = await NewMenu();
            var order = await NewOrder(OrderType.Table, menu.Soup, 2, menu.Table);
            // The new order takes the open day shift: one is opened for the test if none is, and closed after.
            var day = await fixture.Call<ShiftController, Shift>(c => c.GetCurrentGlobalShift());
            // This records whether the test opened the day shift itself, so the finally block
            // closes only a shift it created.
            var opened = day is null;
            day ??= Value<Result<Shift>>(await fixture.Call<ShiftController, IActionResult>(c => c.CreateGlobalShift(new CreateShiftModel { Created = DateTime.Now, WorkerCreatedId = 1 }))).Value;
            try
            {
                var result = await fixture.Call<OrderV3Controller, IActionResult>(c => c.MoveOrderItemIntoNewOrder(order.Id,
                    new TransferOrderItemsToAnotherTableDto { ToTableId = menu.FreeTable, ProductId = menu.Soup, QuantityToMove = 1, Labels = Array.Empty<string>() }));

                Assert.IsType<OkObjectResult>(result);
                // SingleAsync relies on the free table being new to this test and having no other
                // order.
                var moved = await fixture.Services.Db(db => db.Orders.AsNoTracking().SingleAsync(t => t.TableModelId == menu.FreeTable));
                Assert.Equal((OrderType.Table, day.Id), (moved.OrderType, moved.ShiftId));
                // Afterwards, the free table counts exactly one active order: the one the transfer
                // opened.
                Assert.Equal(1, (await fixture.Call<OrderController, Result<int>>(c => c.GetTableChildActiveOrdersCount(menu.FreeTable))).Value);
            }
            finally
            {
                if (opened) await fixture.Call<ShiftController, IActionResult>(c => c.CloseGlobalShift());
            }
        }

        [Fact]
        public async Task CreateOrder_KeepsTheGuestCount()
        {
            var menu = await NewMenu();
            // The guest count of 3 is the field under test; the rest is the smallest valid table
            // order.
            var dto = new CreateOrderDto
            {
                OrderType = OrderType.Table, TableModelId = menu.Table, GuestCount = 3, ItemTotal = 100, Total = 100,
                OrderItems = new[] { new OrderitemDto { ProductId = menu.Soup, Count = 1, Price = 100, Total = 100 } }
            };

            var result = await fixture.Call<OrderV3Controller, IActionResult>(c => c.CreateOrder(dto));

            // The Created payload carries the new order's id, which is used to read the order
            // back.
            var created = Value<CreatedOrUpdatedOrderResult>(result);
            Assert.Equal(3, (await Load(created.Value.OrderId)).GuestCount);
        }

        [Fact]
        public async Task ReturnOrder_OfAClosedPaidOrder_ReturnsTheItems_ButNotMoreThanWereSold()
        {
            var menu = await NewMenu();
            // Two teas, priced 100 each by NewOrder, are closed and paid 200.
            var order = await NewOrder(OrderType.TakeAway, menu.Tea, 2, closed: DateTime.Now, more: o => o.OrderPayments = new List<OrderPayment> { new() { PaymentMethodId = 1, PaymentAmount = 200 } });
            var shift = await fixture.Services.Db(async db =>
            {
                // An open shift for the admin is saved directly and closed again in the finally
                // block.
                var open = new WorkerShift { WorkerId = 1, Created = DateTime.Now };
                db.WorkerShifts.Add(open);
                await db.SaveChangesAsync();
                return open.Id;
            });
            try
            {
                // Each return is for cash and covers the given quantity of tea.
                ReturnOrderDto Return(decimal qty) => new() { OrderId = order.Id, Reason = "cold", PaymentMethodId = 1, Items = new[] { new ReturnOrderItemDto(menu.Tea, qty) } };

                Assert.IsType<OkObjectResult>(await fixture.Call<OrderV3Controller, IActionResult>(c => c.ReturnOrder(order.Id, Return(1))));
                // With one of the two teas already returned, asking for two more is refused.
                var tooMany = await fixture.Call<OrderV3Controller, IActionResult>(c => c.ReturnOrder(order.Id, Return(2)));

                Assert.Equal(Constants.UnableReturnOrder_NotEnoughProducts, Value<Result>(tooMany).ErrorCode);
                // At this point exactly one return line exists for the order: the first return.
                var line = await fixture.Services.Db(db => db.OrderReturnLines.AsNoTracking().SingleAsync(t => t.OrderReturn.OrderId == order.Id));
                // One tea at the line price of 100 gives an amount of 100.
                Assert.Equal((1m, 100m), (line.Quantity, line.Amount));

                // A second return of the last one, then nothing is left to return.
                Assert.IsType<OkObjectResult>(await fixture.Call<OrderV3Controller, IActionResult>(c => c.ReturnOrder(order.Id, Return(1))));
                // Both teas have now been returned, so even one more is refused.
                var noneLeft = await fixture.Call<OrderV3Controller, IActionResult>(c => c.ReturnOrder(order.Id, Return(1)));
                Assert.Equal(Constants.UnableReturnOrder_NotEnoughProducts, Value<Result>(noneLeft).ErrorCode);
            }
            finally
            {
                await fixture.Services.Db(db => db.WorkerShifts.Where(t => t.Id == shift).ExecuteUpdateAsync(s => s.SetProperty(t => t.Closed, DateTime.Now)));
            }
        }

        // DorroRa (worker payments) is an outside server; this one keeps what it is sent.
        private class DorroRa : IDorroRaWorkerOrderPaymentService
        {
            /// <summary>
            /// The test takes the new order's id from the recorded payment, because it does not
            /// read the controller's answer.
            /// </summary>
            public List<DorroRaWorkerOrderPaymentDto> Sent { get; } = new();
            public Task<bool> CreateOrUpdateWorkerPayment(DorroRaWorkerOrderPaymentDto dto) { Sent.Add(dto); return Task.FromResult(true); }
            /// <summary>
            /// Cancellation is always reported as accepted.
            /// </summary>
            public Task<bool> OrderCanceld(int orderId) => Task.FromResult(true);
        }

        [Fact]
        public async Task StaffOrder_StaysOpenUntilCompleted_AndCanBeUpdatedMeanwhile()
        {
            var menu = await NewMenu();
            var dorroRa = new DorroRa();
            var order = new CreateUpdateWorkerPersonalOrderDto { Total = 100, WorkerArticulId = 7, Comment = "lunch", Items = new[] { new CreateWorkerPersonalOrderItemDto { ProductId = menu.Soup, Price = 100, Count = 1 } } };
            // The worker id is 1, and this test's DorroRa instance is passed to the call, so the
            // payment it sends lands in Sent.
            Assert.IsType<OkObjectResult>(await fixture.Call<WorkerPersonalOrderController, IActionResult>(c => c.CreateOrder(new CreateWorkerPersonalOrderRequest { Order = order }), 1, null, dorroRa));
            var id = dorroRa.Sent.Single().OrderId;
            Assert.Contains(await fixture.Call<WorkerPersonalOrderController, IEnumerable<PersonalWorkerOrderDto>>(c => c.GetActiveOrders()), t => t.Id == id);

            // The stored line's id is reused below, so the update keeps that line instead of
            // adding a new one.
            var item = (await fixture.Call<WorkerPersonalOrderController, PersonalWorkerOrderAsObjectDto>(c => c.GetOrder(id))).Items.Single();
            order.Id = id;
            order.Total = 160;
            // The kept soup at 100 plus two teas at 30 give 100 + 60 = 160, the new Total.
            order.Items = new[] { new CreateWorkerPersonalOrderItemDto { Id = item.Id, ProductId = menu.Soup, Price = 100, Count = 1 }, new CreateWorkerPersonalOrderItemDto { ProductId = menu.Tea, Price = 30, Count = 2 } };
            Assert.IsType<OkObjectResult>(await fixture.Call<WorkerPersonalOrderController, IActionResult>(c => c.UpdateOrder(new UpdateWorkerPersonalOrderRequest { Order = order }), 1, null, dorroRa));
            // The last payment sent carries the line totals in order: 100 and 60.
            Assert.Equal(new[] { 100m, 60m }, dorroRa.Sent.Last().PaymentOrderItemDtos.Select(t => t.Total));

            Assert.IsType<OkObjectResult>(await fixture.Call<WorkerPersonalOrderController, IActionResult>(c => c.CompleteOrder(id), 1, null, dorroRa));
            // A completed order is no longer in the active list.
            Assert.DoesNotContain(await fixture.Call<WorkerPersonalOrderController, IEnumerable<PersonalWorkerOrderDto>>(c => c.GetActiveOrders()), t => t.Id == id);
            var cancel = await fixture.Call<WorkerPersonalOrderController, IActionResult>(c => c.CancelOrder(id), 1, null, dorroRa);
            // Cancelling after completion is refused with the already-closed error code.
            Assert.Equal(Constants.CannotCancelOrderOrderAlreadyClosed, Value<Result>(cancel).ErrorCode);
        }

        [Fact]
        public async Task StaffOrder_Update_AddsEverySentNewLine()
        {
            var menu = await NewMenu();
            var dorroRa = new DorroRa();
            var order = new CreateUpdateWorkerPersonalOrderDto { Total = 100, WorkerArticulId = 7, Items = new[] { new CreateWorkerPersonalOrderItemDto { ProductId = menu.Soup, Price = 100, Count = 1 } } };
            await fixture.Call<WorkerPersonalOrderController, IActionResult>(c => c.CreateOrder(new CreateWorkerPersonalOrderRequest { Order = order }), 1, null, dorroRa);
            order.Id = dorroRa.Sent.Single().OrderId;
            var kept = (await fixture.Call<WorkerPersonalOrderController, PersonalWorkerOrderAsObjectDto>(c => c.GetOrder(order.Id))).Items.Single().Id;

            order.Total = 320;
            // The kept soup at 100, two soups at 85 (170) and one tea at 50 make 320.
            order.Items = new[] { new CreateWorkerPersonalOrderItemDto { Id = kept, ProductId = menu.Soup, Price = 100, Count = 1 }, new CreateWorkerPersonalOrderItemDto { ProductId = menu.Soup, Price = 85, Count = 2 }, new CreateWorkerPersonalOrderItemDto { ProductId = menu.Tea, Price = 50, Count = 1 } };
            Assert.IsType<OkObjectResult>(await fixture.Call<WorkerPersonalOrderController, IActionResult>(c => c.UpdateOrder(new UpdateWorkerPersonalOrderRequest { Order = order }), 1, null, dorroRa));

            var items = (await fixture.Call<WorkerPersonalOrderController, PersonalWorkerOrderAsObjectDto>(c => c.GetOrder(order.Id))).Items.OrderBy(t => t.Id);
            // Sorted by id, there are three lines, so the second soup line is added beside the
            // kept one, not merged into it.
            Assert.Equal(new[] { (menu.Soup, 1m, 100m), (menu.Soup, 2m, 170m), (menu.Tea, 1m, 50m) }, items.Select(t => (t.ProductId, t.Count, t.Total)));
        }

        [Fact]
        public async Task CompleteWithDebt_AnswersTheCustomersDebtWithTheNewOne()
        {
            // A new worker with an open shift makes the debt orders, and the returned shift is not
            // needed.
            var (worker, _) = await fixture.Services.OpenShiftOfNewWorker();
            var product = await fixture.Services.AddProduct(500m);
            // A random phone number makes the customer new, so the debt starts at zero.
            var phone = "+99890" + Random.Shared.Next(1000000, 9999999);
            CreateDebtOrderDto Debt(decimal amount) => new() { DebtAmount = amount, CompleteOrderDto = new CompleteOrderDto { OrderType = OrderType.TakeAway, Total = 500m, ItemTotal = 500m, OrderItems = new[] { AppData.Item(product, 1) }, CustomerOrderDto = new CustomerOrderDto { CustomerName = "Debtor", CustomerPhoneNumber = phone } } };

            var first = Value<CreatedOrUpdatedOrderResult>(await fixture.Call<OrderV3Controller, IActionResult>(c => c.CreateAndThenCompleteOrderWitDebt(Debt(500m)), worker));
            var second = Value<CreatedOrUpdatedOrderResult>(await fixture.Call<OrderV3Controller, IActionResult>(c => c.CreateAndThenCompleteOrderWitDebt(Debt(380m)), worker));
            // The first debt of 500 answers a total of 500; the second adds 380, for 500 + 380 =
            // 880.
            Assert.Equal((500m, 880m), (first.Value.TotalDebtAmount, second.Value.TotalDebtAmount));
        }

        [Fact]
        public async Task QuavonoCreateAndPay_KeepsTheCloudOrderId_ThatLaterCallsName()
        {
            var menu = await NewMenu();
            // The soup gets an Icps value before the Quavono order is created.
            await fixture.Services.Db(db => db.Products.Where(t => t.Id == menu.Soup).ExecuteUpdateAsync(s => s.SetProperty(t => t.Icps, "10101001001000000")));
            // The cloud numbers the order it pays as 5000 + the order's own id.
            await using var cloud = new Cloud(fixture.Services, (path, body) => path.EndsWith("create-and-pay/")
                ? new { Success = true, Value = new { OrderId = 5000 + (int)body["Order"]["Id"], EvnovikOrderId = "e", PaymentStatus = "success" } }
                : new { Success = true });
            var dto = new CreateOrderDto
            {
                OrderType = OrderType.TakeAway, ItemTotal = 100, Total = 100, IsQuavono = true,
                QuavonoCreation = new QuavonoCreationDto { CreationMethod = TelviDor.Domain.Enumerations.QuavonoCreationMethod.Otp, OTP = "123456" },
                OrderItems = new[] { new OrderitemDto { ProductId = menu.Soup, Count = 1, Price = 100, Total = 100 } }
            };

            var result = await fixture.Call<OrderV3Controller, IActionResult>(c => c.CreateOrder(dto));

            var id = Value<CreatedOrUpdatedOrderResult>(result).Value.OrderId;
            // The order stores the cloud's id as its ArticulId.
            Assert.Equal(5000 + id, (await Load(id)).ArticulId);
        }

        // A kiosk order registered with Quavono keeps the provider's order id with the rest of its Quavono data.
        [Fact]
        public async Task KioskQuavonoOrder_KeepsTheProviderOrderId()
        {
            var menu = await NewMenu();
            var order = await NewOrder(OrderType.KioskTakeAway, menu.Soup, 1);

            // The stored row is checked against the first, second and fifth arguments.
            await fixture.Services.Use<IKioskOrderService, bool>(async s => { await s.InitializeOrderWithQuavono("e-1", "q-1", "https://pay/1", "https://s/1", "123456", 77, order.Id); return true; });

            var stored = await fixture.Services.Db(db => db.QuavonoOrders.AsNoTracking().SingleAsync(t => t.OrderId == order.Id));
            Assert.Equal(("e-1", "q-1", "123456"), (stored.EvnovikOrderId, stored.QuavonoOrderId, stored.OTP));
        }

        // Qrchik (a host here that answers a link of the table number and amount it is sent) is
        // active: the pre-cheque of a table order carries that link. Qrchik is turned off again at the end.
        [Fact]
        public async Task PreCheque_OfATableOrder_CarriesTheQrchikPaymentLink()
        {
            // Both fields are echoed from the posted JSON into the link, so the URL shows what the
            // server sent.
            using var qrchik = new LocalHost((request, body) => LocalHost.Json(new { payload = new { long_url = $"https://pay/{JObject.Parse(body)["tableNumber"]}/{JObject.Parse(body)["orderAmount"]}" } }));
            var menu = await NewMenu();
            // The new table is titled "Table 7", and the 7 in the expected link is the tableNumber
            // the server sent for it.
            var table = await fixture.Services.Add(new TableModel { Title = "Table 7", Hall = new Hall { Title = "Terrace", IsActive = true }, IsActive = true });
            var order = await NewOrder(OrderType.Table, menu.Soup, 2, table.Id);
            // The setting is saved with the LocalHost URL, using the IntegratorWebSocketClient
            // from the server's services.
            Task<IActionResult> Qrchik(bool active) => fixture.Call<ApplicationSettingController, IActionResult>(c => c.UpdateQrchikSetting(new QrchikSetting { IsActive = active, HostUrl = qrchik.Url }, fixture.Services.GetRequiredService<IntegratorWebSocketClient>()));
            try
            {
                await Qrchik(true);
                var printed = Value<Result<OrderPrintDto>>(await fixture.Call<OrderController, IActionResult>(c => c.GetPrintOrderDto(order.Id)));
                // 200 is the amount of two soups at 100 each.
                Assert.Equal("https://pay/7/200", printed.Value.QrPaymentData.QrCodeUrl);
            }
            finally
            {
                await Qrchik(false);
            }
        }

        // A delivery order given to Noor keeps the delivery price the desktop sends; Noor's answer carries no price.
        [Fact]
        public async Task CreateOrder_WithNoor_KeepsTheDeliveryPrice()
        {
            var menu = await NewMenu();
            // Every request gets the same answer, whatever its path.
            await using var noor = new Cloud(fixture.Services, (_, _) => new { Success = true, Value = new { OnlineOrderId = 7, NoorOrderId = "n-7", NoorDisplayId = "7" } });
            var dto = new CreateOrderDto
            {
                OrderType = OrderType.Delivery, DeliverPrice = 19000, ItemTotal = 100, Total = 100,
                CustomerOrderDto = new CustomerOrderDto { CustomerPhoneNumber = "+998907770024", CustomerAddress = "Yunusobod 4", Latitude = "41.5", Longitude = "69.3" },
                DeliveryAggregator = new DeliveryAggregatorDto(DeliveryAggregatorType.Noor, true, "door 2", null, "cash"),
                OrderItems = new[] { new OrderitemDto { ProductId = menu.Soup, Count = 1, Price = 100, Total = 100 } }
            };

            var created = Value<CreatedOrUpdatedOrderResult>(await fixture.Call<OrderV3Controller, IActionResult>(c => c.CreateOrder(dto)));
            // The stored DeliverPrice is the 19000 the request sent.
            Assert.Equal(19000m, (await Load(created.Value.OrderId)).DeliverPrice);
        }

        // An open order prepaid 10000 in its worker's shift, which is then closed: cancelling it in the worker's
        // next shift books a correction outcome of 10000 into that shift.
        [Fact]
        public async Task Cancel_OfAnOrderPrepaidInAClosedShift_BooksTheCorrectionIntoTheNewShift()
        {
            var menu = await NewMenu();
            var (workerId, closedShift) = await fixture.Services.OpenShiftOfNewWorker();
            var cash = await fixture.Services.MethodId(AppData.Cash);
            var order = await NewOrder(OrderType.TakeAway, menu.Soup, 1, more: o => { o.WorkerShiftId = closedShift; o.OrderPayments = new List<OrderPayment> { new() { PaymentMethodId = cash, PaymentAmount = 10000, IsPrepay = true } }; });
            // The shift is closed only after the order and its prepayment are saved in it.
            await fixture.Services.Db(db => db.WorkerShifts.Where(t => t.Id == closedShift).ExecuteUpdateAsync(s => s.SetProperty(t => t.Closed, DateTime.Now)));
            var terminal = await fixture.Services.Add(new Terminal { Title = "T", Token = Guid.NewGuid().ToString(), IsActive = true });
            // The worker's next shift is opened through IShiftService with a new terminal's token.
            var newShift = (await fixture.Services.Use<IShiftService, Result<ActiveShiftDto>>(s => s.OpenWorkerShift(workerId, terminal.Token, 0m))).Value.Id;

            Assert.IsType<OkObjectResult>(await fixture.Call<OrderV3Controller, IActionResult>(c => c.CancelOrder(order.Id, null), workerId));
            // Exactly one correction outcome is booked for the order.
            var correction = await fixture.Services.Db(db => db.AccountTransactions.AsNoTracking().SingleAsync(t => t.TransactionModelId == order.Id && t.TransactionType == PaymentTransactionType.OrderCorrectionOutcome));
            // The 10000 correction is booked in the new shift, with the closed shift recorded as
            // its origin.
            Assert.Equal((10000m, newShift, closedShift), (correction.Amount, correction.WorkerShiftId, correction.FromWorkerShiftId));
        }

        // The offline server has no call centre: resetting the delivery start takes the courier off the order.
        [Fact]
        public async Task ResetDeliverStart_OnTheOfflineServer_TakesTheCourierOff()
        {
            var menu = await NewMenu();
            var order = await NewOrder(OrderType.Delivery, menu.Tea, 1, more: o => { o.CourierId = 1; o.DeliverStart = DateTime.Now; });

            // The order starts with courier 1 and a delivery start set, so the reset has something
            // to clear.
            Assert.IsType<OkObjectResult>(await fixture.Call<OrderController, IActionResult>(c => c.ResetDeliverStart(order.Id)));
            var reset = await Load(order.Id);
            // The courier is null again, and DeliverStart is back at DateTime.MinValue.
            Assert.Equal(((int?)null, DateTime.MinValue), (reset.CourierId, reset.DeliverStart));
        }

        // A Noor delivery order with delivery price 19000, updated from the desktop to items 52000 + 18000, keeps that price.
        [Fact]
        public async Task UpdateOrder_WithNoor_KeepsTheDeliveryPrice()
        {
            var (plov, salad) = (await fixture.Services.AddProduct(52000m), await fixture.Services.AddProduct(18000m));
            await using var noor = new Cloud(fixture.Services, (_, _) => new { Success = true, Value = new { OnlineOrderId = 8, NoorOrderId = "n-8", NoorDisplayId = "8" } });
            var aggregator = new DeliveryAggregatorDto(DeliveryAggregatorType.Noor, true, "door 2", null, "cash");
            var created = Value<CreatedOrUpdatedOrderResult>(await fixture.Call<OrderV3Controller, IActionResult>(c => c.CreateOrder(new CreateOrderDto
            {
                OrderType = OrderType.Delivery, DeliverPrice = 19000, ItemTotal = 52000, Total = 52000, DeliveryAggregator = aggregator,
                CustomerOrderDto = new CustomerOrderDto { CustomerPhoneNumber = "+998907770025", CustomerAddress = "Yunusobod 4", Latitude = "41.5", Longitude = "69.3" },
                OrderItems = new[] { AppData.Item(plov, 1) }
            })));
            var kept = AppData.Item(plov, 1);
            // The stored line's id is carried in the update, so the plov is kept and the salad is
            // added as the only new line.
            kept.OrderItemId = (await Load(created.Value.OrderId)).OrderItems.Single().Id;

            // 52000 + 18000 gives the ItemTotal of 70000, while the delivery price is sent
            // unchanged.
            var updated = await fixture.Call<OrderV3Controller, IActionResult>(c => c.UpdateOrder(new UpdateOrderDto { OrderId = created.Value.OrderId, DeliverPrice = 19000, ItemTotal = 70000, Total = 70000, DeliveryAggregator = aggregator, OrderItems = new[] { kept, AppData.Item(salad, 1) } }));
            Assert.IsType<OkObjectResult>(updated);
            Assert.Equal(19000m, (await Load(created.Value.OrderId)).DeliverPrice);
        }

        // A customer owing 500 who hands over 600 is refused, so no part of the money goes unrecorded.
        [Fact]
        public async Task DebtPayment_AboveTheOpenDebt_IsRefusedAndRecordsNothing()
        {
            var (worker, _) = await fixture.Services.OpenShiftOfNewWorker();
            var product = await fixture.Services.AddProduct(500m);
            var debtOrder = new CreateDebtOrderDto { DebtAmount = 500m, CompleteOrderDto = new CompleteOrderDto { OrderType = OrderType.TakeAway, Total = 500m, ItemTotal = 500m, OrderItems = new[] { AppData.Item(product, 1) }, CustomerOrderDto = new CustomerOrderDto { CustomerName = "Debtor", CustomerPhoneNumber = "+99890" + Random.Shared.Next(1000000, 9999999) } } };
            // The order is completed with its whole 500 left as a debt on the new customer.
            var order = Value<CreatedOrUpdatedOrderResult>(await fixture.Call<OrderV3Controller, IActionResult>(c => c.CreateAndThenCompleteOrderWitDebt(debtOrder), worker));
            var debt = await fixture.Services.Db(db => db.OrderDebts.AsNoTracking().SingleAsync(t => t.OrderId == order.Value.OrderId));
            var cash = await fixture.Services.MethodId(AppData.Cash);

            // The 600 payment is more than the open debt of 500, so it is refused.
            Assert.IsType<BadRequestObjectResult>(await fixture.Call<DebtController, IActionResult>(c => c.MakePayment(new DebtPaymentDto { CustomerId = debt.CustomerId, Amount = 600m, PaymentMethodId = cash }), worker));
            // No payment row is written for the debt after the refusal.
            Assert.False(await fixture.Services.Db(db => db.PayedOrderDebts.AnyAsync(t => t.OrderDebtId == debt.Id)));
        }

        // Taken by the courier (which puts the order into the worker's shift), a delivery order is then paid and
        // closed; a canceled one is refused.
        [Fact]
        public async Task PayDeliverOrder_AfterTheCourierTookIt_ClosesTheOrder_ButNotACanceledOne()
        {
            var menu = await NewMenu();
            var (worker, shift) = await fixture.Services.OpenShiftOfNewWorker();
            var order = await NewOrder(OrderType.Delivery, menu.Tea, 1);
            // The second order is canceled by the worker and put into their shift before any
            // courier step.
            var canceled = await NewOrder(OrderType.Delivery, menu.Tea, 1, more: o => { o.Cancel(worker); o.WorkerShiftId = shift; });

            // The courier must take the order before PayDeliverOrder is called.
            Assert.IsType<OkObjectResult>(await fixture.Call<OrderController, IActionResult>(c => c.OrderTakenByCourier(order.Id), worker));
            Assert.IsType<OkObjectResult>(await fixture.Call<OrderController, IActionResult>(c => c.PayDeliverOrder(new CompleteOrderRequest(order.Id)), worker));
            Assert.Equal(OrderStatus.Closed, (await Load(order.Id)).OrderStatus);
            // Paying a canceled order is refused.
            Assert.IsType<BadRequestObjectResult>(await fixture.Call<OrderController, IActionResult>(c => c.PayDeliverOrder(new CompleteOrderRequest(canceled.Id)), worker));
        }

        // The kitchen printer; it keeps the tickets it is sent.
        private class Kitchen : Telvidor.Printing.Services.IKitchenPrintService
        {
            public List<Telvidor.Printing.Models.KitchenPrintModel> Printed { get; } = new();
            /// <summary>
            /// Each print model is kept in order for the assertions.
            /// </summary>
            public void Print(Telvidor.Printing.Models.KitchenPrintModel model) => Printed.Add(model);
        }

        // A combo printed by its total, of 2 soups printed by count: under the combo the soup line shows 2, not the combo's total.
        [Fact]
        public async Task KitchenTicket_OfACombo_ShowsEachPartByItsOwnPrintSetting()
        {
            var menu = await NewMenu();
            var combo = await fixture.Services.Db(async db =>
            {
                var soup = await db.Products.FindAsync(menu.Soup);
                // The soup prints by count, and it gets its own printer place.
                soup.PrintProductPropertyItem = PrintProductPropertyItem.Count;
                db.Add(new ProductPrinterPlace { ProductId = soup.Id, PrinterPlace = new PrinterPlace { Title = "Hot", PrinterName = "Hot-" + soup.Id } });
                // The combo prints by total and uses the soup's category and warehouse.
                var combo = new Product { Title = "Lunch " + soup.Id, Price = 250, InSale = true, IsCombo = true, PrintProductPropertyItem = PrintProductPropertyItem.Total, ProductCategoryId = soup.ProductCategoryId, WarehouseId = soup.WarehouseId };
                // The combo contains two soups.
                db.Add(new ProductComboItem { Product = combo, ComboItemId = soup.Id, Count = 2 });
                await db.SaveChangesAsync();
                return combo;
            });
            var kitchen = new Kitchen();
            var order = new CreateUpdateWorkerPersonalOrderDto { Total = 250, WorkerArticulId = 7, Items = new[] { new CreateWorkerPersonalOrderItemDto { ProductId = combo.Id, Price = 250, Count = 1 } } };
            // One combo is ordered as a staff order, and this test's Kitchen records the ticket.
            Assert.IsType<OkObjectResult>(await fixture.Call<WorkerPersonalOrderController, IActionResult>(c => c.CreateOrder(new CreateWorkerPersonalOrderRequest { Order = order }), 1, null, new DorroRa(), kitchen));

            // There is exactly one print, holding exactly one block: the combo's.
            var block = Assert.Single(Assert.Single(kitchen.Printed).Models);
            // The combo's block shows its title and 1.
            Assert.Equal((combo.Title, 1m), (block.Title, block.CountOrTotal));
            var part = Assert.Single(block.ComboItems);
            // The soup under the combo shows 2, its count per its own print setting.
            Assert.Equal(2m, part.CountOrTotal);
        }
    }
}
