/*
 * Runs the shift, cash-box, payment-transaction and account controllers in process through the
 * shared fixture's Call helper, which builds each controller in a fresh request scope and sends
 * the worker-id and terminal-id headers. Rows each test needs are seeded straight into the
 * database through helper extensions such as AddWorker, Add, Db, Use and CreateOrder. Results are
 * then checked against rows read back without tracking. All tests in the "server" collection share
 * one database, so titles get a random suffix. Tests that change application settings save the old
 * value and restore it in a finally block.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Request;
using TelviDor.Shared.Responses;
using TelviDor.Shared.Services;
using TelviDor.Tests.Application;
using TelviDor.WebApi.Controllers;
using Xunit;

namespace TelviDor.Tests.Server
{
    // The worker shift's close, the day shift, cash in/out, payment transactions and
    // accounts, through the controllers as the server builds them (their HTTP routes are refused
    // while the licence is expired). The day shift test leaves one day shift open.
    [Collection("server")]
    public class ShiftAndCashTests(ServerFixture fixture)
    {
        /// <summary>
        /// The root provider of the shared server; every seeding and reading helper below starts
        /// from it.
        /// </summary>
        private IServiceProvider Services => fixture.Services;

        /// <summary>
        /// Casts the action result to ObjectResult and its Value to T. Any other result kind, or a
        /// value of another type, throws InvalidCastException, so the cast also checks the shape of
        /// the result.
        /// </summary>
        private static T Value<T>(IActionResult result) => (T)((ObjectResult)result).Value;

        // A float of 100, an order paid 100 in cash with 40 of it returned, cash-box income 1000,
        // encashment 300 and outcome 50: the close books 100 + 100 - 40 + 1000 - 300 - 50 = 810 in
        // cash, as the X report counts the cash box, keeps the 800 counted (10 short) and moves the
        // encashment to the collection account.
        [Fact]
        public async Task CloseWorkerShift_TotalsAgreeWithTheXReport_AndKeepTheCountedCash()
        {
            // A new worker and terminal per test keep this shift apart from the shifts of other
            // tests. The terminal's random token is what Call sends as the terminal-id header.
            var worker = await Services.AddWorker("Shift cashier");
            var terminal = await Services.Add(new Terminal { Title = "T", Token = Guid.NewGuid().ToString(), IsActive = true });
            // The category item has DisplayInTheCash set, and the cash-box entries below are
            // booked against it. The suffixed title keeps the category unique in the shared
            // database.
            var category = await Services.Add(new PaymentTransactionCategory
            {
                Title = "Cash ops " + Guid.NewGuid().ToString("N")[..6],
                PaymentTransactionCategoryItems = new List<PaymentTransactionCategoryItem> { new() { Title = "Misc", DisplayInTheCash = true } }
            });
            // The item's id exists only after Add has stored the category.
            var itemId = category.PaymentTransactionCategoryItems.Single().Id;
            // Recalculates balances before the collection balance is read, so the before/after
            // difference counts only this test's encashment. The helper wants a result type, so
            // the lambda returns a dummy 0.
            await Services.Use<IAccountBalanceService, int>(async s => { await s.RecalculateAccountBalances(); return 0; });
            var collectionBefore = await Services.Db(db => db.Accounts.Where(t => t.Type == AccountType.Collection && t.IsMain).Select(t => t.Balance).FirstAsync());
            // Turns on closing with open orders and keeps the old value. The close then goes
            // through even if open orders exist in the shared database. The value is restored in
            // finally.
            var canClose = await Services.Db(async db => { var s = await db.ApplicationSetting.FirstAsync(); var was = s.CanCloseShiftIfAnyOrderOpenState; s.CanCloseShiftIfAnyOrderOpenState = true; await db.SaveChangesAsync(); return was; });
            try
            {
                // Float 100, with the terminal token as header, so the shift is bound to this
                // terminal.
                var opened = await fixture.Call<ShiftController, IActionResult>(c => c.OpenWorkerShift(new WorkerShiftRequest(100m, "start")), worker.Id, terminal.Token);
                var shiftId = Value<Result<ActiveShiftExDto>>(opened).Value.Shift.Id;

                var cash = await Services.MethodId(AppData.Cash);
                var order = await Services.CreateOrder(new CreateOrderDto
                {
                    WorkerId = worker.Id, OrderType = OrderType.TakeAway, InstantlyCompleteOrder = true,
                    OrderItems = new[] { AppData.Item(await Services.AddProduct(100m), 1) }, OrderPayments = new[] { AppData.Pay(cash, 100m) }
                });
                // The return is stored directly with this shift's id, so its 40 in cash counts
                // against this shift.
                await Services.Add(new OrderReturn
                {
                    OrderId = order.OrderId, ReturnDate = DateTime.Now, Status = OrderReturnStatus.Accepted, CreatedById = worker.Id, WorkerShiftId = shiftId,
                    OrderReturnPayment = new OrderReturnPayment { Amount = 40m, PaymentMethodId = cash }
                });
                // Collection is the encashment type, which is the one later expected on the
                // collection account. WithDraw is the outcome.
                foreach (var (type, amount) in new[] { (PaymentTransactionType.Income, 1000m), (PaymentTransactionType.Collection, 300m), (PaymentTransactionType.WithDraw, 50m) })
                {
                    var dto = new CreateShiftTransactionDto { CreatedAt = DateTime.Now, Amount = amount, TransactionType = type, PaymentTransactionCategoryItemId = itemId };
                    // Each entry must come back Ok; a refused entry would throw off every total
                    // checked below.
                    Assert.IsType<OkObjectResult>(await fixture.Call<TransactionController, IActionResult>(c => c.CreateShiftCashboxTransaction(worker.Id, dto), worker.Id, terminal.Token));
                }
                // The X report is taken while the shift is still open and is called without a
                // terminal header.
                var xReport = Value<Result<ShiftOverallResponse>>(await fixture.Call<ShiftController, IActionResult>(c => c.GenerateOverallWorkerShfit(shiftId), worker.Id)).Value;

                // 800 is the cash counted at the close, against the 810 expected.
                var closed = await fixture.Call<ShiftController, IActionResult>(c => c.CloseWorkerShift(new WorkerShiftRequest(800m, "end")), worker.Id, terminal.Token);

                Assert.True(Value<Result<CloseShiftDto>>(closed).IsSuccess);
                var shift = await Services.Db(db => db.WorkerShifts.AsNoTracking().FirstAsync(t => t.Id == shiftId));
                // The report's cash-box figure and the stored TotalCash must be equal, which shows
                // the report and the close compute the same sum.
                Assert.Equal((810m, 810m), (xReport.AmountInCashbox, shift.TotalCash));
                // 800 - 810 = -10 is stored as the magnitude 10, and the sign goes into
                // ShiftDifferenceType.Minus.
                Assert.Equal((800m, 10m, ShiftDifferenceType.Minus), (shift.CashAtEndOfShift, shift.Difference, shift.ShiftDifferenceType));
                var collectionAfter = await Services.Db(db => db.Accounts.Where(t => t.Type == AccountType.Collection && t.IsMain).Select(t => t.Balance).FirstAsync());
                // Only the 300 of the encashment may reach the main collection account; income,
                // outcome and sales must not.
                Assert.Equal(300m, collectionAfter - collectionBefore);
            }
            finally
            {
                // Puts back the setting saved earlier even when an assertion failed, so other
                // tests see it unchanged.
                await Services.Db(async db => { (await db.ApplicationSetting.FirstAsync()).CanCloseShiftIfAnyOrderOpenState = canClose; return await db.SaveChangesAsync(); });
            }
        }

        // Opening a shift with a float of 100 puts 100 on its terminal; moving the shift to a terminal holding 50
        // carries the 100 over (150) and leaves the old terminal at 0; moving it to the terminal it is on changes nothing.
        [Fact]
        public async Task OpenWorkerShift_SetsTheTerminalBalance_MovingTheShiftCarriesItToTheNewTerminal()
        {
            var worker = await Services.AddWorker("Moving cashier");
            var first = await Services.Add(new Terminal { Title = "A", Token = Guid.NewGuid().ToString(), IsActive = true });
            // The second terminal already holds 50, which shows the carried float is added to its
            // balance, not written over it.
            var second = await Services.Add(new Terminal { Title = "B", Token = Guid.NewGuid().ToString(), IsActive = true, Balance = 50m });
            // Reads both balances fresh from the database on each call, in the order first,
            // second.
            Task<(decimal, decimal)> Balances() => Services.Db(async db => (
                await db.Terminals.Where(t => t.Id == first.Id).Select(t => t.Balance).SingleAsync(),
                await db.Terminals.Where(t => t.Id == second.Id).Select(t => t.Balance).SingleAsync()));

            var opened = await fixture.Call<ShiftController, IActionResult>(c => c.OpenWorkerShift(new WorkerShiftRequest(100m, "start")), worker.Id, first.Token);
            var shiftId = Value<Result<ActiveShiftExDto>>(opened).Value.Shift.Id;
            // The float of 100 lands on the first terminal; the second keeps its 50.
            Assert.Equal((100m, 50m), await Balances());

            // The first pass moves the shift and the second repeats the same move. Both passes
            // expect (0, 150), so a repeat must not add the float a second time.
            for (var i = 0; i < 2; i++)
            {
                // The target terminal comes from the dto's id, so no terminal header is sent.
                Assert.IsType<OkObjectResult>(await fixture.Call<ShiftController, IActionResult>(c => c.UpdateWorkerShiftTerminalId(shiftId, new UpdateWorkerShiftTerminalDto(second.Id)), worker.Id));
                Assert.Equal((0m, 150m), await Balances());
            }
        }

        // A close whose settings read fails (its database cannot be reached) leaves opening and closing free:
        // the next shift open goes through.
        [Fact]
        public async Task CloseWorkerShift_WhenTheDatabaseFails_LetsTheNextShiftOpen()
        {
            var worker = await Services.AddWorker("Failing cashier");
            var terminal = await Services.Add(new Terminal { Title = "T", Token = Guid.NewGuid().ToString(), IsActive = true });
            // Record.ExceptionAsync catches whatever the failing close throws. The test only cares
            // about what the close leaves behind.
            await Record.ExceptionAsync(() => fixture.Call<ShiftController, IActionResult>(c =>
            {
                // Points the DbContext of the controller's request scope at a database whose name
                // gets a "missing_" prefix, so that close fails on the database. Later calls get
                // new scopes and use the real database again.
                c.HttpContext.RequestServices.GetRequiredService<TelviDorDbContext>().Database.SetConnectionString(fixture.ConnectionString.Replace("Database=", "Database=missing_"));
                return c.CloseWorkerShift(new WorkerShiftRequest(0m, "end"));
            }, worker.Id, terminal.Token));

            // The open is started but not awaited yet, so it can race the timeout below.
            var opening = fixture.Call<ShiftController, IActionResult>(c => c.OpenWorkerShift(new WorkerShiftRequest(0m, "start")), worker.Id, terminal.Token);
            // If the failed close had left opening blocked, the open would hang. Racing it against
            // 20 seconds turns a hang into a failed assertion.
            Assert.Same(opening, await Task.WhenAny(opening, Task.Delay(TimeSpan.FromSeconds(20))));
            Assert.IsType<OkObjectResult>(await opening);
        }

        [Fact]
        public async Task CloseZReport_WithNoFiscalDevice_IsRefused()
        {
            // Worker id 0 and no terminal header. The refusal is a BadRequest whose body is a
            // Result carrying the fiscal-module error code.
            var result = await fixture.Call<ShiftController, IActionResult>(c => c.CloseCurrentZReport(), 0);
            Assert.Equal(Constants.TerminalWasNotConfiguredForTheFiscalModule, ((Result)Assert.IsType<BadRequestObjectResult>(result).Value).ErrorCode);
        }

        // Opens a day shift (a second is refused), records payment transactions in it with the
        // chosen payment method, closes it and reports it; then opens a new one and leaves it open.
        [Fact]
        public async Task DayShift_OpensTakesPaymentTransactionsClosesAndReports()
        {
            var admin = await Services.AdminId();
            // A day shift left open by another test or an earlier step is closed first, since
            // creation is refused while one is open.
            if (await fixture.Call<ShiftController, Shift>(c => c.GetCurrentGlobalShift(), 0) is not null)
                Assert.IsType<OkObjectResult>(await fixture.Call<ShiftController, IActionResult>(c => c.CloseGlobalShift(), admin));
            var open = new CreateShiftModel { Created = DateTime.Now, WorkerCreatedId = admin };
            // Worker id 0 in the header; the admin is named as creator in the model.
            var shift = Value<Result<Shift>>(await fixture.Call<ShiftController, IActionResult>(c => c.CreateGlobalShift(open), 0)).Value;
            // The same model a second time gets back a Result whose error code names the open
            // shift.
            Assert.Equal(Constants.CannotCreateNewShiftPreviousOneIsOpened, Value<Result<Shift>>(await fixture.Call<ShiftController, IActionResult>(c => c.CreateGlobalShift(open), 0)).ErrorCode);
            Assert.Equal(shift.Id, (await fixture.Call<ShiftController, Shift>(c => c.GetCurrentGlobalShift(), 0)).Id);

            // The card method is loaded without tracking and handed to each transaction as a whole
            // entity.
            var card = await Services.Db(db => db.PaymentMethods.AsNoTracking().FirstAsync(t => t.GuidId == AppData.Card));
            // This count is compared again after the transactions, to show the entity handed in is
            // not inserted as a new method.
            var methodsCount = await Services.Db(db => db.PaymentMethods.CountAsync());
            var itemId = await Services.Db(db => db.PaymentTransactionCategoryItems.Select(t => t.Id).FirstAsync());
            // Both outcomes (10 + 5 = 15) and the income of 25 go through the same CreateOutcome
            // action; the type in the dto tells them apart.
            foreach (var (type, amount) in new[] { (PaymentTransactionType.Outcome, 10m), (PaymentTransactionType.Income, 25m), (PaymentTransactionType.Outcome, 5m) })
            {
                var dto = new CreateUpdatePaymentTransactionDto { CreatedAt = DateTime.Now, Amount = amount, PaymentTransactionType = type, PaymentMethod = card, PaymentTransactionCategoryItemId = itemId, CreatedWorkerId = admin };
                Assert.IsType<OkObjectResult>(await fixture.Call<PaymentTransactionController, IActionResult>(c => c.CreateOutcome(dto), 0));
            }
            Assert.Equal(methodsCount, await Services.Db(db => db.PaymentMethods.CountAsync()));
            // Every transaction in this day shift must point at the card's existing id.
            Assert.All(await Services.Db(db => db.PaymentTransactions.Where(t => t.ShiftId == shift.Id).Select(t => t.PaymentMethod.Id).ToListAsync()), id => Assert.Equal(card.Id, id));

            var closed = Value<Result<Shift>>(await fixture.Call<ShiftController, IActionResult>(c => c.CloseGlobalShift(), admin)).Value;
            // The close records the admin, given in the header, as the worker who closed it.
            Assert.Equal((shift.Id, admin), (closed.Id, closed.ClosedShiftWorkerId));
            // Closed must hold a real time, not the default DateTime.MinValue.
            Assert.NotEqual(DateTime.MinValue, closed.Closed);
            Assert.Null(await fixture.Call<ShiftController, Shift>(c => c.GetCurrentGlobalShift(), 0));
            var overall = Value<ShiftOverallResponse>(await fixture.Call<ShiftController, IActionResult>(c => c.GenerateOverallGlobalShfit(shift.Id), 0));
            // The report sums by type (income 25, outcome 10 + 5 = 15) and gives the closer by
            // name.
            Assert.Equal((25m, 15m, "Admin"), (overall.TotalIncome, overall.TotalOutcome, overall.ClosedBy));

            // A new day shift opens once the old one is closed. It is left open on purpose.
            Assert.IsType<OkObjectResult>(await fixture.Call<ShiftController, IActionResult>(c => c.CreateGlobalShift(open), 0));
        }

        [Fact]
        public async Task Accounts_CreateListUpdateAndDelete()
        {
            // The suffix keeps the title unique among accounts made by other tests.
            var dto = new AccountDto { Title = "Safe " + Guid.NewGuid().ToString("N")[..6], Type = AccountType.Cash };
            Assert.IsType<OkObjectResult>(await fixture.Call<AccountController, IActionResult>(c => c.CreateAccount(dto), 0));
            // Same title plus a trailing space and a different type. The refusal shows that
            // neither the space nor the type makes the title distinct.
            var duplicate = new AccountDto { Title = dto.Title + " ", Type = AccountType.Card };
            Assert.Equal(Constants.TitleUniqueConstraint, Value<Result>(await fixture.Call<AccountController, IActionResult>(c => c.CreateAccount(duplicate), 0)).ErrorCode);

            // Single on the title also shows the refused duplicate was not stored.
            var created = Assert.Single(await fixture.Call<AccountController, List<AccountDto>>(c => c.GetAllAccounts(), 0), t => t.Title == dto.Title);
            var update = new AccountDto { Id = created.Id, Title = dto.Title + "-2", Type = AccountType.Card };
            // The update changes both title and type by id.
            Assert.IsType<OkObjectResult>(await fixture.Call<AccountController, IActionResult>(c => c.UpdateAccount(update), 0));
            Assert.Contains(await fixture.Call<AccountController, List<AccountDto>>(c => c.GetAllAccounts(), 0), t => t.Id == created.Id && t.Title == update.Title && t.Type == AccountType.Card);

            Assert.IsType<OkObjectResult>(await fixture.Call<AccountController, IActionResult>(c => c.DeleteAccount(created.Id), 0));
            // After the delete, the id must no longer be listed.
            Assert.DoesNotContain(await fixture.Call<AccountController, List<AccountDto>>(c => c.GetAllAccounts(), 0), t => t.Id == created.Id);
        }

        // The cloud's AccountChanged message for a stored account updates it and keeps it a plain (not main) account.
        [Fact]
        public async Task AccountChangedMessage_ForAStoredAccount_KeepsItNotMain()
        {
            // ArticulId is a large random number, so the synced message meets only this account
            // and not seeded ones.
            var account = await Services.Add(new Account { Title = "Synced " + Guid.NewGuid().ToString("N")[..6], Type = AccountType.Cash, ArticulId = Random.Shared.Next(1_000_000, int.MaxValue) });
            // The message's Id is the ArticulId, not the local Id; that is how the account is
            // found.
            var message = new TelviDor.Shared.Websocket.WebsocketAccount { Id = account.ArticulId, Title = account.Title + "-2", Type = AccountType.Cash };
            Assert.True((await Services.Use<IWebsocketCRUDService, Result>(s => s.HandleAccount(message))).IsSuccess);

            var stored = await Services.Db(db => db.Accounts.AsNoTracking().SingleAsync(t => t.Id == account.Id));
            // The title is taken from the message, and IsMain stays false.
            Assert.Equal((message.Title, false), (stored.Title, stored.IsMain));
        }

        // A cash-box income of 20000 and an outcome of 7000 that is then cancelled: the X report leaves the
        // cancelled outcome out, as the close does, so 20000 is in the box.
        [Fact]
        public async Task XReport_LeavesOutACancelledCashBoxEntry()
        {
            // A new worker with an open shift; the helper returns both ids.
            var (workerId, shiftId) = await Services.OpenShiftOfNewWorker();
            var category = await Services.Add(new PaymentTransactionCategory
            {
                Title = "Cash ops " + Guid.NewGuid().ToString("N")[..6],
                PaymentTransactionCategoryItems = new List<PaymentTransactionCategoryItem> { new() { Title = "Misc", DisplayInTheCash = true } }
            });
            // This uses the Outcome type; the first test's withdrawal used WithDraw.
            foreach (var (type, amount) in new[] { (PaymentTransactionType.Income, 20000m), (PaymentTransactionType.Outcome, 7000m) })
            {
                var dto = new CreateShiftTransactionDto { CreatedAt = DateTime.Now, Amount = amount, TransactionType = type, PaymentTransactionCategoryItemId = category.PaymentTransactionCategoryItems.Single().Id };
                // No terminal header is sent; the worker id goes both in the route argument and in
                // the header.
                Assert.IsType<OkObjectResult>(await fixture.Call<TransactionController, IActionResult>(c => c.CreateShiftCashboxTransaction(workerId, dto), workerId));
            }
            // SingleAsync finds the outcome's account transaction by shift and type, and also
            // checks that only one outcome was booked.
            var outcomeId = await Services.Db(db => db.AccountTransactions.Where(t => t.WorkerShiftId == shiftId && t.TransactionType == PaymentTransactionType.Outcome).Select(t => t.Id).SingleAsync());
            Assert.IsType<OkObjectResult>(await fixture.Call<TransactionController, IActionResult>(c => c.CancelTransaction(workerId, outcomeId), workerId));

            var xReport = Value<Result<ShiftOverallResponse>>(await fixture.Call<ShiftController, IActionResult>(c => c.GenerateOverallWorkerShfit(shiftId), workerId)).Value;
            // The cancelled 7000 drops out of the outcome total as well as the cash-box figure:
            // 20000 - 0 = 20000.
            Assert.Equal((20000m, 0m, 20000m), (xReport.TotalIncome, xReport.TotalOutcome, xReport.AmountInCashbox));
        }
    }
}
