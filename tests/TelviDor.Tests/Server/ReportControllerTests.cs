/*
 * Builds one shared day of orders, debts, shift and cash box entries through the server's
 * services, then calls ReportController actions directly through the fixture and checks their
 * sums, counts and paging against figures worked out from that data. Orders is built once under a
 * lock, and its Data is reused by every test that needs it. The later tests each make their own
 * rows on a random day in a separate range of years, so that they do not overlap the shared day or
 * each other.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Telvidor.Application.Contract.Model;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Tests.Application;
using TelviDor.WebApi.Controllers;
using Xunit;

namespace TelviDor.Tests.Server
{
    // The reports the client asks for, through ReportController as the server
    // builds it (its HTTP routes are refused while the licence is expired).
    [Collection("server")]
    public class ReportControllerTests(ServerFixture fixture)
    {
        /// <summary>
        /// Shortcut to the fixture's service provider, which the data helpers (Add, CreateOrder, Db
        /// and the others) are called on.
        /// </summary>
        private IServiceProvider Services => fixture.Services;

        /// <summary>
        /// Runs one action on a ReportController through the fixture and returns what the action
        /// returns.
        /// </summary>
        private Task<T> Call<T>(Func<ReportController, Task<T>> action) => fixture.Call<ReportController, T>(action);

        /// <summary>
        /// Ids and range of the shared day: From is its midnight and To its last tick; OrderA is
        /// the table order, OrderD the call-centre order, DebtOrder the unpaid order, and Products
        /// the four products in order of creation.
        /// </summary>
        private sealed record Data(DateTime From, DateTime To, int CashierId, int WaiterId, int WorkerShiftId, int OrderA, int OrderD, int DebtOrder,
            int DebtPaymentId, int CategoryId, Product[] Products);

        /// <summary>
        /// Static, so every test instance of the class reads the same data once it has been built.
        /// </summary>
        private static Data _data;
        /// <summary>
        /// A SemaphoreSlim rather than lock, because the building awaits inside the guarded
        /// section.
        /// </summary>
        private static readonly SemaphoreSlim Lock = new(1, 1);

        // On a day of their own (so that date-range reports see only them), with a day shift (Shifts row)
        // around them and stamped on them: a cashier's table order of 69000 paid 50000 cash + 19000 card,
        // taken by a waiter of 10%; 121000 by card; 50000 left as a customer's debt, 20000 of it paid in
        // cash; a call-centre order of 35000 by card for food point 7; a cash box income of 30000 and an
        // outcome of 10000.
        private async Task<Data> Orders()
        {
            await Lock.WaitAsync();
            try
            {
                // Once a first caller has built the data, later callers get it back unchanged.
                if (_data != null) return _data;
                // Years 1990 to 2019, so this day does not fall among the other tests' days; days
                // 1 to 28 exist in every month; noon leaves room for the shift an hour before and
                // the items moved around it.
                var day = new DateTime(1990 + Random.Shared.Next(0, 30), Random.Shared.Next(1, 13), Random.Shared.Next(1, 29), 12, 0, 0);
                var (cashierId, workerShiftId) = await Services.OpenShiftOfNewWorker();
                var waiter = await Services.Add(new Worker { Name = "Waiter " + day.Ticks, Code = Random.Shared.Next(100000, 999999).ToString(), Percent = 10, WorkerType = WorkerType.Waiter });
                var cash = await Services.MethodId(AppData.Cash);
                var card = await Services.MethodId(AppData.Card);
                // Prices 23000, 121000, 50000 and 35000; the first is sold three times, for 69000.
                var p = new[] { await Services.AddProduct(23000m), await Services.AddProduct(121000m), await Services.AddProduct(50000m), await Services.AddProduct(35000m) };
                // Only a table order gets the waiter; every order is completed at once by the
                // cashier and paid with the payments given.
                async Task<int> Order(OrderType type, Product product, decimal count, params PaymentOrderDto[] payments) => (await Services.CreateOrder(new CreateOrderDto
                {
                    WorkerId = cashierId, WaiterId = type == OrderType.Table ? waiter.Id : null, OrderType = type, InstantlyCompleteOrder = true,
                    OrderItems = new[] { AppData.Item(product, count) }, OrderPayments = payments
                })).OrderId;
                // Order a: 3 × 23000 = 69000, paid 50000 cash + 19000 card.
                var a = await Order(OrderType.Table, p[0], 3, AppData.Pay(cash, 50000m), AppData.Pay(card, 19000m));
                var b = await Order(OrderType.TakeAway, p[1], 1, AppData.Pay(card, 121000m));
                // Order c has no payment; the debt below stands for its 50000.
                var c = await Order(OrderType.TakeAway, p[2], 1);
                var d = await Order(OrderType.CallCenter, p[3], 1, AppData.Pay(card, 35000m));
                var customer = await Services.Add(new Customer { FIO = "Debtor " + day.Ticks, PhoneNumber = "998" + Random.Shared.Next(1000000, 9999999), Created = day });
                var debt = await Services.Add(new OrderDebt { Amount = 50000m, Created = day, OrderId = c, CustomerId = customer.Id, WorkerId = cashierId });
                var payment = await Services.Add(new PayedOrderDebt { Amount = 20000m, Created = day, OrderDebtId = debt.Id, WorkerId = cashierId, PaymentMethodId = cash });
                // The day shift runs from 11:00 to 22:00 of the same day.
                var shift = await Services.Add(new Shift { Created = day.AddHours(-1), Closed = day.AddHours(10), CreatedShiftWorkerId = cashierId, ClosedShiftWorkerId = cashierId });
                var item = await Services.Add(new PaymentTransactionCategoryItem { Title = "Rent", PaymentTransactionCategory = new PaymentTransactionCategory { Title = "Cash box " + day.Ticks } });
                foreach (var (type, amount) in new[] { (PaymentTransactionType.Income, 30000m), (PaymentTransactionType.Outcome, 10000m) })
                    await Services.Add(new PaymentTransaction { CreatedAt = day, Amount = amount, PaymentTransactionType = type, PaymentTransactionCategoryItemId = item.Id, CreatedWorkerId = cashierId, ShiftId = shift.Id });
                // What the order detail adds: the fiscal sale, the terminal, an item removed with its reason.
                var terminal = await Services.Add(new Terminal { Title = "Till 1", Token = Guid.NewGuid().ToString() });
                // Fiscal sale, terminal and removed item are attached to order a only, for the
                // order detail test.
                await Services.Add(new OrderVCRSale { OrderId = a, FiscalSign = "FS-" + a, State = OrderVCRState.Sale });
                var reason = await Services.Add(new CancelReason { Title = "Guest left", IsActive = true });
                // One item removed, with its reason, as an extra item of order a.
                await Services.Add(new RemovedOrderItem { OrderId = a, ProductId = p[0].Id, Count = 1, Price = 23000m, Total = 23000m, CancelReasonId = reason.Id, RemovedDate = day, Created = day, RemovedState = RemovedOrderItemState.Printed });
                var ids = new[] { a, b, c, d };
                await Services.Db(async db =>
                {
                    // Moves the four orders onto the chosen day, closed five minutes later, into
                    // the day shift, food point 7 and the debtor; only order a gets the terminal.
                    await db.Orders.Where(t => ids.Contains(t.Id)).ExecuteUpdateAsync(s => s.SetProperty(t => t.Created, day).SetProperty(t => t.Closed, day.AddMinutes(5))
                        .SetProperty(t => t.ShiftId, shift.Id).SetProperty(t => t.FoodPointId, 7).SetProperty(t => t.CustomerId, customer.Id)
                        .SetProperty(t => t.CreatedTerminalId, t => t.Id == a ? terminal.Id : null));
                    // The items are put on the same day, so that item-based reports count them
                    // within the range.
                    await db.OrderItems.Where(t => ids.Contains(t.OrderId)).ExecuteUpdateAsync(s => s.SetProperty(t => t.Created, day));
                    // The cashier's worker shift is made to start at 11:30, before the orders.
                    return await db.WorkerShifts.Where(t => t.Id == workerShiftId).ExecuteUpdateAsync(s => s.SetProperty(t => t.Created, day.AddMinutes(-30)));
                });
                return _data = new Data(day.Date, day.Date.AddDays(1).AddTicks(-1), cashierId, waiter.Id, workerShiftId, a, d, c, payment.Id, item.PaymentTransactionCategoryId, p);
            }
            finally { Lock.Release(); }
        }

        // report/payment: the orders report's rows with the sums by payment type and the debts.
        [Fact]
        public async Task PaymentReport_SumsTheOrdersByPaymentType_AndPages()
        {
            var d = await Orders();
            // OrderType -1 takes orders of every type; with a page size of 3 only three of the
            // four rows come back.
            var report = await Call(c => c.GenerateReportPayment(new ReportOrderQuery { From = d.From, To = d.To, OrderType = -1, CurrentPage = 1, PageSize = 3 }));

            // ItemsCount and OrdersCount count all four orders; Items holds only the page of 3.
            Assert.Equal((4, 4, 3), (report.ItemsCount, report.OrdersCount, report.Items.Count));
            // Total 69000 + 121000 + 50000 + 35000 = 275000; cash 50000; card 19000 + 121000 +
            // 35000 = 175000. Order c's 50000 counts in the total but in neither cash nor card.
            Assert.Equal((275000m, 50000m, 175000m), (report.Total, report.TotalCash, report.TotalCard));
            // The debt of order c and the 20000 paid on it.
            Assert.Equal((50000m, 20000m), (report.DebtTotal, report.PayedDebtTotal));
            // SkipPagination returns every row, so order a can be found whatever its place.
            var all = await Call(c => c.GenerateReportPayment(new ReportOrderQuery { From = d.From, To = d.To, OrderType = -1, SkipPagination = true }));
            var a = all.Items.Single(t => t.OrderId == d.OrderA);
            // Order a's payments split by method, and their sum.
            Assert.Equal((50000m, 19000m, 69000m), (a.TotalCash, a.TotalCard, a.PayedTotal));
        }

        // report/category, report/products, report/categories/shift/{id}: per category and product.
        [Fact]
        public async Task CategoryProductAndShiftCategoryReports_SumTheSoldItems()
        {
            var d = await Orders();
            // Page 1 of size 10 holds all four categories; their total is again 275000.
            var categories = await Call(c => c.GenerateCategoriesReport(new CategoryReportQuery { From = d.From, To = d.To, OrderType = -1 }, 1, 10));
            Assert.Equal((4, 275000m), (categories.ItemsCount, categories.Total));
            // The first product's category: 3 sold for 69000.
            Assert.Equal((3m, 69000m), categories.Items.Where(t => t.CategoryId == d.Products[0].ProductCategoryId).Select(t => (t.OrderedCount, t.Total)).Single());

            var products = await Call(c => c.GenerateProductsReport(d.From, d.To));
            // Products come ordered by total, largest first: 121000, 69000, 50000, 35000.
            Assert.Equal(new[] { 121000m, 50000m, 35000m, 69000m }.OrderByDescending(t => t), products.Select(t => t.Total));

            var byShift = await Call(c => c.CategoryReportForShift(d.WorkerShiftId));
            // Expected per category: the first product's price times 3, the other products' prices
            // times 1, both sides ordered by category id so row order does not matter.
            Assert.Equal(d.Products.Select(t => (t.ProductCategoryId, t.Price * (t == d.Products[0] ? 3 : 1))).OrderBy(t => t.ProductCategoryId),
                byShift.Select(t => (t.CategoryId, t.Total)).OrderBy(t => t.CategoryId));
        }

        // report/report-ordertype counts the orders of each type and sums their totals.
        [Fact]
        public async Task OrderTypeReport_CountsTheOrdersAndSumsThemPerType()
        {
            var d = await Orders();
            // Expected: one table order of 69000, two take-away orders of 121000 + 50000 = 171000,
            // one call-centre order of 35000.
            var report = await Call(c => c.GenerateReportByOrderType(d.From, d.To));
            Assert.Equal(new[] { (OrderType.Table, 1, 69000m), (OrderType.TakeAway, 2, 171000m), (OrderType.CallCenter, 1, 35000m) }.OrderBy(t => t.Item1),
                report.Select(t => (t.OrderType, t.OrderCount, t.Total)).OrderBy(t => t.Item1));
        }

        // GetWorkersPercent gives the waiter his percent, and the creator and the closer theirs.
        [Fact]
        public async Task WorkerReports_GiveTheWaiterHisPercent_AndGroupTheWorkersItems()
        {
            var d = await Orders();
            var report = await Call(c => c.GenerateWorkerReport(new WorkerReportQuery { From = d.From, To = d.To, OrderType = -1 }));
            // 10% of the waiter's 69000 table order is 6900.
            Assert.Equal(6900m, report.Items.Single(t => t.WorkerId == d.WaiterId).Salary);
            // The cashier created every order, yet the report gives him nothing from created
            // orders.
            Assert.Equal(0m, report.Items.Single(t => t.WorkerId == d.CashierId).TotalFromCreatedOrder);

            var grouped = await Call(c => c.WorkerReportsGrouped(new WorkerReportQuery { From = d.From, To = d.To, OrderType = -1 }, d.CashierId));
            // The cashier's items grouped by product: four products, four rows.
            Assert.Equal(4, grouped.Count);
            // First product: 3 sold for 69000, an average of 69000 / 3 = 23000.
            Assert.Equal((3m, 69000m, 23000m), grouped.Where(t => t.ProductId == d.Products[0].Id).Select(t => (t.Count, t.Total, t.AveragePrice)).Single());
        }

        // report/shift sums the day shift's orders (their totals hold the debts) and adds paid debts
        // to cash and card; POST report/GetOrders and report/debt/payment/{id} list the debt and its payment.
        [Fact]
        public async Task ShiftAndDebtReports()
        {
            var d = await Orders();
            // The range starts the day before, so the shift opened at 11:00 lies inside it; only
            // this shift exists in those years.
            var shifts = await Call(c => c.GenerateShiftReport(d.From.AddDays(-1), d.To, 1, 10, false));
            var shift = Assert.Single(shifts.Items);
            // Cash 70000 = 50000 paid on order a + 20000 paid on the debt; card stays at 175000.
            Assert.Equal((4, 275000m, 70000m, 175000m), (shift.OrdersCount, shift.Total, shift.TotalCash, shift.TotalCard));
            // The sums over all listed shifts equal those of the one shift.
            Assert.Equal((4, 70000m, 175000m), (shifts.TotalOrdersCount, shifts.TotalCash, shifts.TotalCard));

            // Only order c has a debt, and it was taken by the cashier.
            var debts = await Call(c => c.GetReportGridOrders(new ReportOrderDebtQuery { From = d.From, To = d.To, WorkerId = d.CashierId, OrderType = -1, CurrentPage = 1, PageSize = 10 }));
            var debt = Assert.Single(debts.Items);
            // Debt 50000, of which 20000 was paid; the grid's total is the debt.
            Assert.Equal((d.DebtOrder, 50000m, 20000m, 50000m), (debt.OrderId, debt.DebtTotal, debt.PayedTotal, debts.Total));

            // The action wraps its DTO in an OkObjectResult.
            var payment = (DebtDetailDto)((OkObjectResult)await Call(c => c.GenerateDebtReportByPaymentId(d.DebtPaymentId))).Value;
            Assert.StartsWith("Debtor", payment.CustomerName);
            Assert.Equal(20000m, Assert.Single(payment.Payments).Amount);
        }

        // report/transaction: the cash box's incomes and outcomes.
        [Fact]
        public async Task PaymentTransactionsReport_SumsIncomesAndOutcomes()
        {
            var d = await Orders();
            // d.CategoryId is the cash box category made for this day; -1 takes both incomes and
            // outcomes.
            var all = await Call(c => c.GeneratePaymentTransactionsReport(d.From, d.To, 1, 10, d.CategoryId, -1, false));
            // 30000 in, 10000 out, net 30000 − 10000 = 20000.
            Assert.Equal((2, 30000m, 10000m, 20000m), (all.ItemsCount, all.TotalIncome, all.TotalOutcome, all.Total));
            // Filtering by the Outcome type keeps only the 10000.
            var outcomes = await Call(c => c.GeneratePaymentTransactionsReport(d.From, d.To, 1, 10, d.CategoryId, (int)PaymentTransactionType.Outcome, false));
            Assert.Equal(10000m, Assert.Single(outcomes.Items).Amount);
        }

        // report/call-center, report/call-center-detail/{id}, report/food-point-category-grouped.
        [Fact]
        public async Task CallCenterReports()
        {
            var d = await Orders();
            // Of the cashier's four orders only order d is a call-centre order.
            var report = await Call(c => c.GenerateCallCenterReport(d.From, d.To, 1, 10, d.CashierId, false));
            Assert.Equal((1, 35000m, 35000m), (report.OrdersCount, report.Total, report.TotalCard));
            Assert.Equal((d.OrderD, 7), report.Items.Select(t => (t.OrderId, t.FoodPointId)).Single());

            // The detail counts items as double, hence 1d.
            Assert.Equal((1d, 35000m), (await Call(c => c.GenerateCallCenterOrderDetail(d.OrderD))).Select(t => (t.Count, t.Total)).Single());

            // All four orders carry food point 7, yet the report gives one food point with a
            // single category holding only order d's product.
            var foodPoint = Assert.Single(await Call(c => c.GenerateFoodPointReport(d.From, d.To)));
            Assert.Equal((7, d.Products[3].Id, 35000m), (foodPoint.FoodPointId, Assert.Single(Assert.Single(foodPoint.Categories).Products).ProductId,
                foodPoint.Categories.Single().Products.Single().Total));
        }

        // report/order/{id}/detail left the fiscal sale, terminals, removed items and debt payments unset.
        [Fact]
        public async Task OrderDetail_GivesTheFiscalSale_Terminal_RemovedItems_AndDebtPayments()
        {
            var d = await Orders();
            var a = await Call(c => c.GetOrderDetail(d.OrderA));
            // Set by Orders for order a alone: the fiscal sale with sign "FS-" plus its id, and
            // the terminal "Till 1".
            Assert.Equal(("FS-" + d.OrderA, "Till 1"), (a.VCRSale.FiscalSign, a.CreatedFromTerminal.TerminalName));
            // The removed row keeps its count of 1 and the reason's title.
            var removed = Assert.Single(a.OrderItems, t => t.IsRemoved);
            Assert.Equal((1m, "Guest left"), (removed.Count, removed.CancelReason.ReasonName));
            // Besides the removed row, order a has its one ordered item.
            Assert.Single(a.OrderItems, t => !t.IsRemoved);

            var debt = await Call(c => c.GetOrderDetail(d.DebtOrder));
            // Order c's detail lists the 20000 paid on its debt.
            Assert.Equal(20000m, Assert.Single(debt.DebtPayments).Amount);
        }

        // report/orders as the server writes it and 009's GenerateOrdersReport reads it (JsonConvert, default settings).
        [Fact]
        public async Task OrdersReport_IsReadByTheClient_WithEachOrdersPayments()
        {
            var d = await Orders();
            // IgnorePagination returns all the day's orders.
            var report = await fixture.Call<ReportController, OrderPagination>(c => c.GenerateOrdersReport(new ReportOrderQuery { From = d.From, To = d.To, OrderType = -1, IgnorePagination = true }));
            // Written with the server's MVC Newtonsoft settings and read back below with
            // JsonConvert defaults, so the test checks that the two agree on each order's
            // payments.
            var json = JsonConvert.SerializeObject(report, Services.GetRequiredService<IOptions<MvcNewtonsoftJsonOptions>>().Value.SerializerSettings);
            var a = JsonConvert.DeserializeObject<OrderPagination>(json).Items.Single(t => t.OrderId == d.OrderA);
            // Order a's two payments, sorted so their order in the JSON does not matter.
            Assert.Equal(new[] { 50000m, 19000m }, a.Payments.Select(p => p.Amount).OrderDescending());
        }

        // report/order/per-days: an order's change is taken off the day it closed, as its payments are.
        [Fact]
        public async Task OrdersPerDay_TakesTheChangeOffTheDayTheOrderClosed()
        {
            // Years 1960 to 1989, away from the shared day.
            var day = new DateTime(1960 + Random.Shared.Next(0, 30), Random.Shared.Next(1, 13), Random.Shared.Next(1, 29), 12, 0, 0);
            var (workerId, _) = await Services.OpenShiftOfNewWorker();
            var product = await Services.AddProduct(100m);
            // 100 charged, 150 paid in cash, 50 given back as change.
            var order = await Services.CreateOrder(new CreateOrderDto
            {
                WorkerId = workerId, OrderType = OrderType.TakeAway, InstantlyCompleteOrder = true, Change = 50,
                OrderItems = new[] { AppData.Item(product, 1) }, OrderPayments = new[] { AppData.Pay(await Services.MethodId(AppData.Cash), 150m) }
            });
            // Created two days before the day and closed on it, so the test separates the day the
            // order was created from the day it closed.
            await Services.Db(db => db.Orders.Where(t => t.Id == order.OrderId).ExecuteUpdateAsync(s => s.SetProperty(t => t.Created, day.AddDays(-2)).SetProperty(t => t.Closed, day)));

            // From and To are both the day's midnight; the row for that date is picked below.
            var report = await Call(c => c.GenerateOrdersPerDay(day.Date, day.Date, 1, 10));

            // 150 paid in cash less 50 change.
            Assert.Equal(100m, report.Items.Single(t => t.Date.Date == day.Date).TotalCash);
        }

        // report/payment-method: of a pre-order's two cash prepayments, the one given back is left out.
        [Fact]
        public async Task PaymentMethodReport_LeavesOutAReturnedPrepayment()
        {
            // Years 1900 to 1929, apart from every other test's days.
            var day = new DateTime(1900 + Random.Shared.Next(0, 30), Random.Shared.Next(1, 13), Random.Shared.Next(1, 29), 12, 0, 0);
            var (workerId, shiftId) = await Services.OpenShiftOfNewWorker();
            var cash = await Services.MethodId(AppData.Cash);
            // A pre-order with two cash prepayments; the 200 one is in the Cancel state.
            await Services.Add(new PreOrder
            {
                CreatedAt = day, ReservedAt = day.AddDays(1), WorkerId = workerId, WorkerShiftId = shiftId, OrderType = OrderType.Table,
                PrePayments = new List<PrePayment>
                {
                    new() { CreatedAt = day, PaymentAmount = 300m, PaymentMethodId = cash, WorkerId = workerId, WorkerShiftId = shiftId },
                    new() { CreatedAt = day, PaymentAmount = 200m, PaymentMethodId = cash, WorkerId = workerId, WorkerShiftId = shiftId, State = PrePaymentState.Cancel }
                }
            });

            // The range covers the whole of the prepayments' day.
            var report = await Call(c => c.GenerateReportByPaymentMethods(new ReportPaymentTypeQuery { From = day.Date, To = day.Date.AddDays(1).AddTicks(-1) }));
            // One row for cash, holding only the 300.
            Assert.Equal(300m, Assert.Single(report).Amount);
        }

        // An order with no waiter and no closer still gives the worker report; its creator is listed with his own type.
        [Fact]
        public async Task WorkerReport_OfAnOrderWithoutWaiter_ListsTheCreator()
        {
            // Years 1960 to 1989, like the per-day test.
            var day = new DateTime(1960 + Random.Shared.Next(0, 30), Random.Shared.Next(1, 13), Random.Shared.Next(1, 29), 12, 0, 0);
            var creator = await Services.Add(new Worker { Name = "Creator " + day.Ticks, Code = Random.Shared.Next(100000, 999999).ToString(), WorkerType = WorkerType.Cashier });
            // Added straight to the database with only a creator set: no waiter, no closer.
            await Services.Add(new Order { OrderType = OrderType.TakeAway, Created = day, Closed = day.AddMinutes(5), WorkerCreateId = creator.Id, OrderNumber = "W" + Random.Shared.Next(100000), Total = 100, ItemTotal = 100 });

            var report = await Call(c => c.GenerateWorkerReport(new WorkerReportQuery { From = day.Date, To = day.Date.AddDays(1).AddTicks(-1), OrderType = -1 }));
            // The creator appears with the Cashier type he was given.
            Assert.Equal(WorkerType.Cashier, report.Items.Single(t => t.WorkerId == creator.Id).WorkerType);
        }

        // report/couriers with a skip: the skip pages the rows only; the sums, counts and ItemsCount cover every order in the range.
        [Fact]
        public async Task CourierReport_WithASkip_SumsEveryOrder_AndPagesTheNewest()
        {
            // Years 1930 to 1959.
            var day = new DateTime(1930 + Random.Shared.Next(0, 30), Random.Shared.Next(1, 13), Random.Shared.Next(1, 29), 12, 0, 0);
            var worker = await Services.Add(new Worker { Name = "Closer " + day.Ticks, Code = Random.Shared.Next(100000, 999999).ToString(), WorkerType = WorkerType.Cashier });
            var ids = new List<int>();
            // Three external orders of 100, 200 and 300, created 100, 200 and 300 minutes after
            // noon, all created and closed by the same worker.
            foreach (var total in new[] { 100m, 200m, 300m })
                ids.Add((await Services.Add(new Order { OrderType = OrderType.External, Created = day.AddMinutes((int)total), Closed = day.AddHours(5), WorkerCreateId = worker.Id, WorkerCloseId = worker.Id,
                    OrderNumber = "C" + Random.Shared.Next(100000), Total = total, ItemTotal = total })).Id);

            // Page 1 of size 10, then 0, the worker's id and a skip of 1.
            var report = await Call(c => c.GenerateCourierReport(day.Date, day.Date.AddDays(1).AddTicks(-1), 1, 10, 0, worker.Id, 1));
            // Every order is still counted and summed: 3 orders, 100 + 200 + 300 = 600.
            Assert.Equal((3, 600m, 3), (report.DeliverOrdersCount, report.TotalDeliver, report.ItemsCount));
            // Newest first with one skipped: the 300 order is left out, then come the 200 and the
            // 100 orders.
            Assert.Equal(new[] { ids[1], ids[0] }, report.Items.Select(t => t.OrderId));
        }

        // report/labels: an item of an order without a shift shows the order number alone, not a made-up shift.
        [Fact]
        public async Task Labels_OfAnOrderWithoutShift_GiveTheOrderNumberAlone()
        {
            var product = await Services.AddProduct(100m);
            // A unique label, so the search below matches only this item.
            var label = "NS-" + Guid.NewGuid().ToString("N");
            // No ShiftId is set on this order.
            var order = await Services.Add(new Order
            {
                OrderType = OrderType.TakeAway, Created = DateTime.Now, Closed = DateTime.Now, WorkerCreateId = await Services.AdminId(), OrderNumber = "N" + Random.Shared.Next(100000), Total = 100, ItemTotal = 100,
                OrderItems = new List<OrderItem> { new() { ProductId = product.Id, Count = 1, Price = 100, Total = 100, Created = DateTime.Now, GroupNumber = 1, Labels = new[] { label } } }
            });

            var labels = await Call(c => c.GetOrderRelatedLabels(new OrderLabelGetQuery { CurrentPage = 1, PageSize = 10, SearchingString = label }));
            // Only "#" and the order number, with nothing added for a shift.
            Assert.Equal("#" + order.OrderNumber, Assert.Single(labels.Items).OrderData);
        }
    }
}
