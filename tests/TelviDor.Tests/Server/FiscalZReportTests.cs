/*
 * Tests fiscal receipts end to end against a fake register that LocalHost serves. InitializeAsync
 * switches the register setting to that register and DisposeAsync restores it. Controller builds
 * each controller in its own scope with the terminal's headers, so the server reaches the fake
 * register at the device's Url. The register's state lives in _receipts, _z and _open, which start
 * fresh for every test because xUnit builds a new class instance per test. The tests assert the
 * receipts the register took and the totals it reports.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using System.Reflection;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.Tests.Application;
using TelviDor.WebApi.Controllers;
using TelviDor.WebApi.WebSocketClient;
using Xunit;

namespace TelviDor.Tests.Server
{
    // A paid order gets its fiscal receipt inside an open Z-report. The cashier's terminal has
    // an Evnovik register (a register here that keeps Z-reports and receipts), the register setting is saved as the
    // settings page saves it; the Z-report is opened and closed and the order completed through the controllers.
    [Collection("server")]
    public class FiscalZReportTests(ServerFixture fixture) : IAsyncLifetime
    {
        /// <summary>
        /// Each sale the register took, as (Z-report number, cash, card) in the amounts it
        /// received; 500 paid is expected as 50000, so hundredths. The list is also the lock for
        /// all register state.
        /// </summary>
        private readonly List<(int Z, long Cash, long Card)> _receipts = new();
        /// <summary>
        /// Number of the latest Z-report; it stays 0 until the first open, so the first Z-report of
        /// each test is 1.
        /// </summary>
        private int _z;
        private bool _open;
        private LocalHost _register;
        /// <summary>
        /// The settings row as it was before the test, which DisposeAsync writes back.
        /// </summary>
        private VCRSetting _seeded;

        [Fact]
        public async Task ZReport_Open_PaidOrderGetsItsReceiptInIt_Close_GivesItsTotals()
        {
            var (workerId, shiftId) = await fixture.Services.OpenShiftOfNewWorker();
            // The device's Url is the fake register, so every register request for this terminal
            // lands in Register.
            var device = await fixture.Services.Add(new VCRDevice { Title = "Kassa", Token = Guid.NewGuid().ToString(), IpAddress = "10.0.0.9", Url = _register.Url });
            var plov = await fixture.Services.AddProduct(450m);
            var cashAccount = await fixture.Services.Db(db => db.PaymentMethods.Where(t => t.GuidId == AppData.Cash).Select(t => t.AccountId).FirstAsync());
            // The test expects the Cash method as register type 1 and the CreditCard method as
            // type 2 in the sale body.
            var cash = await fixture.Services.Add(new PaymentMethod { Title = "Fiscal cash", GuidId = Guid.NewGuid().ToString(), Type = PaymentType.Cash, AccountId = cashAccount, IsFiscal = true });
            var card = await fixture.Services.Add(new PaymentMethod { Title = "Fiscal card", GuidId = Guid.NewGuid().ToString(), Type = PaymentType.CreditCard, AccountId = cashAccount, IsFiscal = true });
            Task<IActionResult> Call<T>(Func<T, Task<IActionResult>> action) where T : ControllerBase => Controller(workerId, device, action);

            // Opening asks the register to open, and the shift is then tied to the number the
            // register returned, 1.
            Assert.IsType<OkObjectResult>(await Call<ShiftController>(c => c.OpenZReport()));
            Assert.Equal(1, await fixture.Services.Db(db => db.WorkerShifts.Where(t => t.Id == shiftId).Select(t => t.FiskalZReportId).FirstAsync()));

            // 2 × 450 = 900, paid as 500 cash and 400 card, completed at once so the receipt is
            // given within this call.
            var completed = await Call<OrderV3Controller>(c => c.CompleteOrder(new CompleteOrderDto
            {
                OrderType = OrderType.TakeAway, InstantlyCompleteOrder = true, OrderItems = new[] { AppData.Item(plov, 2) },
                OrderPayments = new[] { AppData.Pay(cash.Id, 500m), AppData.Pay(card.Id, 400m) }
            }));
            var order = Assert.IsType<CreatedOrUpdatedOrderResult>(Assert.IsType<OkObjectResult>(completed).Value);
            Assert.True(order.Value.IsFiskal);
            Assert.Equal(new[] { (1, 50000L, 40000L) }, _receipts);

            // Closing is accepted only because Z-report 1 holds a receipt. The totals come from
            // the info answer, and _open false shows the close reached the register.
            var closed = Assert.IsType<OkObjectResult>(await Call<ShiftController>(c => c.CloseCurrentZReport()));
            var report = ((Result<ZReportInfoDto>)closed.Value!).Value;
            Assert.Equal((1, 1, 500m, 400m, false), (report.Number, report.TotalSaleCount, report.TotalSaleCash, report.TotalSaleCard, _open));
        }

        // The controller as the server builds it, on a request of the cashier's terminal: the worker and the
        // register's token and address in its headers, as the desktop app sends them.
        private async Task<IActionResult> Controller<T>(int workerId, VCRDevice device, Func<T, Task<IActionResult>> action) where T : ControllerBase
        {
            // A fresh scope per call, disposed when the call returns, like a request's scope.
            using var scope = fixture.CreateScope();
            var context = new DefaultHttpContext { RequestServices = scope.ServiceProvider };
            (context.Request.Headers["worker-id"], context.Request.Headers["key"], context.Request.Headers["ip-address"]) = (workerId.ToString(), device.Token, device.IpAddress);
            // Services read the request through IHttpContextAccessor rather than the controller,
            // so the accessor points at this context; the finally clears it so nothing reads this
            // request after the call ends.
            var accessor = scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>();
            accessor.HttpContext = context;
            // Constructor arguments come from the scope; ControllerContext gives the controller
            // the same request.
            var controller = ActivatorUtilities.CreateInstance<T>(scope.ServiceProvider);
            controller.ControllerContext = new ControllerContext { HttpContext = context };
            try { return await action(controller); }
            finally { accessor.HttpContext = null; }
        }

        // The register: Z-reports numbered 1, 2, ...; a sale needs an open one and is summed into it (payment type 1
        // cash, 2 card); closing needs a receipt in it.
        private (int, string, byte[]) Register(System.Net.HttpListenerRequest request, string body)
        {
            // The envelope the server reads from the register: Code 0 and Success true around the
            // data.
            object Ok(object data) => new { Code = 0, Success = true, Data = data };
            // LocalHost answers on a background task, so all state is read and changed under one
            // lock.
            lock (_receipts)
            {
                // Receipts of the current Z-report, taken before the switch so that info and close
                // count only these.
                var mine = _receipts.Where(r => r.Z == _z).ToList();
                switch (request.Url!.AbsolutePath)
                {
                    case "/api/zreport/open":
                        // Opening while a Z-report is open returns the same number; otherwise it
                        // takes the next one, e.g. 0 → 1.
                        if (!_open) (_z, _open) = (_z + 1, true);
                        return LocalHost.Json(Ok(new { Id = _z }));
                    // A case whose when guard fails falls through to default, so a sale with no
                    // open Z-report gets the failure answer.
                    case "/api/sale" when _open:
                        var payments = JObject.Parse(body)["Payments"]!;
                        // E.g. Payments [{Type 1, Amount 50000}, {Type 2, Amount 40000}] gives
                        // 50000 for type 1 and 40000 for type 2; a type with no payment sums to 0.
                        long Paid(int type) => payments.Where(p => (int)p["Type"]! == type).Sum(p => (long)p["Amount"]!);
                        _receipts.Add((_z, Paid(1), Paid(2)));
                        // Id and ReceiptSeq are the receipt count, so "1" for the first sale.
                        return LocalHost.Json(Ok(new { Id = _receipts.Count.ToString(), TerminalID = "T-1", ReceiptSeq = _receipts.Count.ToString(), FiscalSign = "FS", QRCodeURL = "https://qr", DateTime = "20261214120000" }));
                    case "/api/zreport/close" when _open && mine.Count > 0:
                        _open = false;
                        return LocalHost.Json(Ok(null));
                    case "/api/zreport/info":
                        // CloseTime stays null while the Z-report is open; the counts and sums
                        // cover only mine.
                        return LocalHost.Json(Ok(new
                        {
                            EvnovikVCRShiftId = _z, TerminalID = "T-1", OpenTime = "2026-12-14 09:00:00", CloseTime = _open ? null : "2026-12-14 18:00:00",
                            TotalSaleCount = mine.Count, TotalCash = new { Sale = mine.Sum(r => r.Cash) }, TotalCard = new { Sale = mine.Sum(r => r.Card) }, TotalVAT = new { Sale = 0 }
                        }));
                    default:
                        return LocalHost.Json(new { Code = 10201, Description = "Z-report is not open", Success = false });
                }
            }
        }

        public async Task InitializeAsync()
        {
            _register = new LocalHost(Register);
            // The first row by Id, which both saves write over; read untracked.
            _seeded = await fixture.Services.Db(db => db.VCRSettings.AsNoTracking().OrderBy(t => t.Id).FirstAsync());
            // Sets the fake register's type as active and keeps the seeded service and deliver
            // fields.
            await SaveSetting(new VCRSetting
            {
                Id = _seeded.Id, VCR = VCRType.Evnovik, IsActive = true, ServiceIcps = _seeded.ServiceIcps, ServiceTitle = _seeded.ServiceTitle,
                DeliverIcps = _seeded.DeliverIcps, DeliverTitle = _seeded.DeliverTitle, CompanyName = "Cafe"
            });
        }

        public async Task DisposeAsync()
        {
            // Stops the fake register, then restores the seeded setting for later tests of the
            // collection.
            _register.Dispose();
            await SaveSetting(_seeded);
        }

        // What PUT applicationsetting/vcr does (the register setting, also kept in the cache).
        private async Task SaveSetting(VCRSetting setting)
        {
            using var scope = fixture.CreateScope();
            Assert.IsType<OkObjectResult>(await ActivatorUtilities.CreateInstance<ApplicationSettingController>(scope.ServiceProvider).UpdateVCRSetting(setting));
        }

        // Qrchik closes a paid order over its web socket (the message handed to the server's Qrchik client as the
        // socket hands it): the order is completed and its receipt goes to the register set for external orders.
        [Fact]
        public async Task OrderClosedByQrchik_GetsItsReceiptOnTheExternalRegister()
        {
            var (workerId, _) = await fixture.Services.OpenShiftOfNewWorker();
            var device = await fixture.Services.Add(new VCRDevice { Title = "Qrchik kassa", Token = Guid.NewGuid().ToString(), IpAddress = "10.0.0.10", Url = _register.Url });
            var cashAccount = await fixture.Services.Db(db => db.PaymentMethods.Where(t => t.GuidId == AppData.Cash).Select(t => t.AccountId).FirstAsync());
            var cash = await fixture.Services.Add(new PaymentMethod { Title = "Fiscal cash", GuidId = Guid.NewGuid().ToString(), Type = PaymentType.Cash, AccountId = cashAccount, IsFiscal = true });
            // 2 × 450 = 900, all in fiscal cash, with no Z-report or receipt yet.
            var order = await fixture.Services.CreateOrder(new CreateOrderDto
            {
                WorkerId = workerId, OrderType = OrderType.TakeAway, OrderItems = new[] { AppData.Item(await fixture.Services.AddProduct(450m), 2) }, OrderPayments = new[] { AppData.Pay(cash.Id, 900m) }
            });
            // The Z-report is opened first, because the register refuses a sale without one.
            Assert.IsType<OkObjectResult>(await Controller<ShiftController>(workerId, device, c => c.OpenZReport()));
            // Sets the external register on every ApplicationSetting row directly in the database;
            // the finally sets it back to null so later tests send no receipts there.
            Task External(int? id) => fixture.Services.Db(db => db.ApplicationSetting.ExecuteUpdateAsync(s => s.SetProperty(t => t.ExternalVCRDeviceId, id)));
            await External(device.Id);
            try
            {
                var client = fixture.Services.GetRequiredService<IntegratorWebSocketClient>();
                // HandleMessageAsync is non-public, so it is reached by reflection and its Task
                // awaited; the message is an OrderClosed event carrying this order's id.
                await (Task)typeof(IntegratorWebSocketClient).GetMethod("HandleMessageAsync", BindingFlags.NonPublic | BindingFlags.Instance)!
                    .Invoke(client, new object[] { $"{{\"Type\":\"OrderClosed\",\"Data\":{{\"OrderId\":{order.OrderId}}}}}" })!;
            }
            finally
            {
                await External(null);
            }

            Assert.True(await fixture.Services.Db(db => db.Orders.Where(t => t.Id == order.OrderId).Select(t => t.Closed != DateTime.MinValue && t.SendedToTax).FirstAsync()));
            // The 900 cash lands in Z-report 1 of the device set as external.
            Assert.Equal(new[] { (1, 90000L, 0L) }, _receipts);
        }

        // An order of two plovs of 450 paid through Quavono: completing it closes it, and its receipt of 900 is given
        // on the cashier's register.
        [Fact]
        public async Task Complete_OfAQuavonoPaidOrder_ClosesIt_WithItsReceipt()
        {
            var (workerId, _) = await fixture.Services.OpenShiftOfNewWorker();
            var device = await fixture.Services.Add(new VCRDevice { Title = "Kassa", Token = Guid.NewGuid().ToString(), IpAddress = "10.0.0.11", Url = _register.Url });
            var quavono = await fixture.Services.MethodId("C4AAD2B3-8D99-4BD2-9647-8806136556CF");
            var order = await fixture.Services.CreateOrder(new CreateOrderDto
            {
                WorkerId = workerId, OrderType = OrderType.TakeAway, OrderItems = new[] { AppData.Item(await fixture.Services.AddProduct(450m), 2) }, OrderPayments = new[] { AppData.Pay(quavono, 900m) }
            });
            // The order's external payment is marked Paid in the database before it is completed.
            await fixture.Services.Db(db => db.Orders.Where(t => t.Id == order.OrderId).ExecuteUpdateAsync(s => s.SetProperty(t => t.ExternalPaymentStatus, ExternalPaymentStatus.Paid)));
            Assert.IsType<OkObjectResult>(await Controller<ShiftController>(workerId, device, c => c.OpenZReport()));

            Assert.IsType<OkObjectResult>(await Controller<OrderV3Controller>(workerId, device, c => c.FastCompleteOrder(order.OrderId)));
            Assert.True(await fixture.Services.Db(db => db.Orders.Where(t => t.Id == order.OrderId).Select(t => t.Closed != DateTime.MinValue && t.SendedToTax).FirstAsync()));
            // The whole 900 is summed as card, type 2.
            Assert.Equal(new[] { (1, 0L, 90000L) }, _receipts);
        }

        // A register that cannot give its Z-report as it is not synced: tying the shift to its Z-report is refused with that
        // reason, not a generic error.
        [Fact]
        public async Task ConfigureShift_WhenTheRegisterCannotGiveItsZReport_AnswersItsReason()
        {
            var (workerId, shiftId) = await fixture.Services.OpenShiftOfNewWorker();
            // Every request to this register is refused with a not-synced failure; using stops it
            // at the end of the test.
            using var register = new LocalHost((request, body) => LocalHost.Json(new { Code = 10202, Description = "Z-report is not synced", Success = false }));
            var device = await fixture.Services.Add(new VCRDevice { Title = "Kassa", Token = Guid.NewGuid().ToString(), IpAddress = "10.0.0.12", Url = register.Url });

            // The refusal comes back as BadRequest, whose Result carries SyncZReport as ErrorCode.
            var answer = Assert.IsType<BadRequestObjectResult>(await Controller<ShiftController>(workerId, device, c => c.ConfigureShift(shiftId)));
            Assert.Equal(TelviDor.Shared.Constants.SyncZReport, ((Result)answer.Value!).ErrorCode);
        }
    }
}
