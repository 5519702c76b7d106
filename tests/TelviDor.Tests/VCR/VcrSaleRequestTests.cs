/*
 * Builds fiscal sale and refund requests from orders through IVCRManager, each sent to a local
 * HTTP listener (LocalHost) whose URL is stored on a VCR device. The listener records each
 * request's path and JSON body into a list and answers with a fixed success reply, and the
 * assertions read amounts from those bodies in hundredths. InitializeAsync makes the first VCR
 * setting active with the Evnovik provider and 12% VAT, and puts that same instance in the memory
 * cache. Sell switches the provider, adds a device, completes the order and fiscalises it in one
 * scope. DisposeAsync puts the seeded setting values back and evicts the cache entry.
 */
using System.Text;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Services;
using TelviDor.Tests.Application;
using TelviDor.Tests.Server;
using TelviDor.VCR.Services;
using TelviDor.WebApi.Services;
using TelviDor.WebApi.Services.VCR;
using Xunit;

namespace TelviDor.Tests.VCR
{
    /// <summary>
    /// The fiscal sale request built from an order (VCRManager with the Evnovik provider and 005's
    /// client, as the server creates them), read off the wire at a stand-in register.
    /// </summary>
    [Collection("server")]
    public class VcrSaleRequestTests : IAsyncLifetime
    {
        /// <summary>
        /// The shared server's root provider; every scope and helper call starts here.
        /// </summary>
        private readonly IServiceProvider _services;
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets its own listener and
        /// an empty request list.
        /// </summary>
        private LocalHost _register;
        /// <summary>
        /// Filled by the listener's handler, one entry per request, in arrival order.
        /// </summary>
        private readonly List<(string Path, JObject Body)> _requests = new();
        /// <summary>
        /// The same object that sits in the memory cache. Changing its fields changes what the
        /// cached read returns, without touching the database row.
        /// </summary>
        private VCRSetting _setting;
        /// <summary>
        /// The setting's IsActive, VCR, UseVAT and VATPercent as seeded, kept so DisposeAsync can
        /// restore them.
        /// </summary>
        private (bool, VCRType, bool, decimal) _seeded;

        public VcrSaleRequestTests(ServerFixture fixture) => _services = fixture.Services;

        // Items grouped by product and price; the service percent becomes its own line; the percent
        // discount is spread over all lines (the last takes the rest); VAT 12% is taken out of each
        // discounted line; cash goes net of change, cards as one cashless payment.
        [Fact]
        public async Task SaleFromDesktop_SendsLinesWithSpreadDiscountAndVat_PaymentsNetOfChange_StoresTheReceipt()
        {
            var workerId = await _services.AdminId();
            var pizza = await _services.AddProduct(60m);
            // Tea gets an explicit ICPS; pizza keeps whatever the helper gives by default.
            var tea = await _services.AddProduct(45.5m, icps: "10901001001000000");
            // The 10% service applies only to the two pizza lines (tea has servicePercent off):
            // 10% of 120 = 12. Payments 100 + 144.65 = 244.65, less change 3, give 241.65.
            var order = await _services.CreateOrder(new CreateOrderDto
            {
                WorkerId = workerId, OrderType = OrderType.TakeAway, ServicePercentage = 10, DiscountPercent = 10, Change = 3,
                OrderItems = new[] { AppData.Item(pizza, 1), AppData.Item(pizza, 1), AppData.Item(tea, 3, servicePercent: false) },
                OrderPayments = new[] { AppData.Pay(await _services.MethodId(AppData.Cash), 100m), AppData.Pay(await _services.MethodId(AppData.Card), 144.65m) }
            });

            var response = await Sell(order.OrderId, workerId);

            Assert.True(response.Success, response.Error);
            // Exactly one request is sent, and its path and body are unpacked.
            var (path, sale) = Assert.Single(_requests);
            Assert.Equal("/api/sale", path);
            // The order id is sent as the receipt's ExternalId.
            Assert.Equal(order.OrderId.ToString(), (string)sale["ExternalId"]);
            // 120 + 136.50 + service 12 = 268.50; discount 26.85 = 12.00 + 13.65 + 1.20.
            string Name(JToken i) => (string)i["Name"] == pizza.Title ? "pizza" : (string)i["Name"] == tea.Title ? "tea" : (string)i["Name"];
            // Quantity is in thousandths (2 -> 2000), amounts and discounts in hundredths, and the
            // VAT rate in hundredths of a percent (12% -> 1200). Lines are sorted ordinally, so
            // the order in which the server emits them does not matter.
            Assert.Equal(new[] { "pizza 2000 12000 1200 1200", "tea 3000 13650 1365 1200", "Обслуживание 1000 1200 120 1200" },
                sale["Items"]!.Select(i => $"{Name(i)} {i["Quantity"]} {i["Amount"]} {i["Discount"]} {i["VatValue"]}").OrderBy(t => t, StringComparer.Ordinal));
            // 97.00 cash + 144.65 card = 241.65 = 268.50 - 26.85.
            Assert.Equal(new[] { "Cash 9700", "Card 14465" }, sale["Payments"]!.Select(p => $"{(EvnovikVCRSalePaymentType)(int)p["Type"]} {p["Amount"]}"));

            // VAT of the net lines: 108.00 -> 11.57, 122.85 -> 13.16, 10.80 -> 1.16.
            var stored = await _services.Db(db => db.Orders.Include(t => t.VCRSale).FirstAsync(t => t.Id == order.OrderId));
            // A successful sale marks the order as sent to tax.
            Assert.True(stored.SendedToTax);
            // Each net line's VAT is taken as 12/112 of it, and 11.57 + 13.16 + 1.16 = 25.89.
            Assert.Equal(25.89m, stored.VATTotal);
            // These three values come from the listener's fixed reply: FiscalSign, ReceiptSeq and
            // Id.
            Assert.Equal(("FS-1", "7", "R-1"), (stored.VCRSale.FiscalSign, stored.VCRSale.RecipeNumber, stored.VCRSale.ResponseId));
        }

        // A product without ICPS stops the receipt before anything is sent, naming the product.
        [Fact]
        public async Task SaleFromDesktop_ProductWithoutIcps_IsRefusedWithoutARequest()
        {
            var workerId = await _services.AdminId();
            // A null ICPS is the case that must stop the receipt.
            var bread = await _services.AddProduct(10m, icps: null);
            var order = await _services.CreateOrder(new CreateOrderDto
            {
                WorkerId = workerId, OrderType = OrderType.TakeAway,
                OrderItems = new[] { AppData.Item(bread, 1) }, OrderPayments = new[] { AppData.Pay(await _services.MethodId(AppData.Cash), 10m) }
            });

            var response = await Sell(order.OrderId, workerId);

            // The error code names the missing codes, and the error text is the product's title.
            Assert.Equal((false, TelviDor.Shared.Constants.SomeProductsDontHaveIcpsOrBarCodeOrPackageCode, bread.Title), (response.Success, response.ErrorCode, response.Error));
            Assert.Empty(_requests);
            // No request went out, so the order stays unmarked.
            Assert.False(await _services.Db(db => db.Orders.Where(t => t.Id == order.OrderId).Select(t => t.SendedToTax).FirstAsync()));
        }

        // Same receipt rules (fixed discount, delivery line) through the EPOS provider: totals per
        // payment kind, VAT per line in minor units beside the percent.
        [Fact]
        public async Task SaleFromDesktop_Epos_FixedDiscountOnItems_DeliveryLineUndiscounted_ReceivedCashAndCard()
        {
            var workerId = await _services.AdminId();
            var steak = await _services.AddProduct(80m);
            // Fixed discount 10 on 80 plus included delivery 20 makes 90, paid as 50 cash and 40
            // card.
            var order = await _services.CreateOrder(new CreateOrderDto
            {
                WorkerId = workerId, OrderType = OrderType.TakeAway, DiscountAmount = 10, DeliverPrice = 20, DeliveryPriceIncluded = true,
                OrderItems = new[] { AppData.Item(steak, 1) },
                OrderPayments = new[] { AppData.Pay(await _services.MethodId(AppData.Cash), 50m), AppData.Pay(await _services.MethodId(AppData.Card), 40m) }
            });

            var response = await Sell(order.OrderId, workerId, VCRType.EPOS);

            Assert.True(response.Success, response.Error);
            var (path, sale) = Assert.Single(_requests);
            // EPOS posts to "/" with method "sale" and gives the received totals per payment kind
            // in hundredths.
            Assert.Equal(("/", "sale", 5000L, 4000L), (path, (string)sale["method"], (long)sale["params"]!["receivedCash"], (long)sale["params"]!["receivedCard"]));
            // Steak 80.00 less 10.00: VAT of 70.00 = 7.50; delivery 20.00: VAT 2.14.
            Assert.Equal(new[] { $"{steak.Title} 1000 8000 1000 750 12", "Доставка 1000 2000 0 214 12" },
                sale["params"]!["items"]!.Select(i => $"{i["name"]} {i["amount"]} {i["price"]} {i["discount"]} {i["vat"]} {i["vatPercent"]}"));
            var stored = await _services.Db(db => db.Orders.Include(t => t.VCRSale).FirstAsync(t => t.Id == order.OrderId));
            // 7.50 + 2.14 = 9.64. For EPOS the stored response id is "7", the receipt sequence in
            // the reply, not its Id.
            Assert.Equal((9.64m, "FS-1", "7"), (stored.VATTotal, stored.VCRSale.FiscalSign, stored.VCRSale.ResponseId));
        }

        // VAT switched off in the settings (12% still configured): a non-default register gets rate 0 on every line,
        // delivery included, and so no VAT amount on any line.
        [Fact]
        public async Task SaleFromDesktop_Epos_VatOff_LinesAndDeliveryCarryNoVatAmount()
        {
            var workerId = await _services.AdminId();
            var steak = await _services.AddProduct(80m);
            var order = await _services.CreateOrder(new CreateOrderDto
            {
                WorkerId = workerId, OrderType = OrderType.TakeAway, DeliverPrice = 20, DeliveryPriceIncluded = true,
                OrderItems = new[] { AppData.Item(steak, 1) }, OrderPayments = new[] { AppData.Pay(await _services.MethodId(AppData.Card), 100m) }
            });
            // Only the cached instance gets UseVAT off; the database row keeps it on, so the
            // switch reaches the sale through the cache.
            _setting.UseVAT = false;

            var response = await Sell(order.OrderId, workerId, VCRType.EPOS);

            Assert.True(response.Success, response.Error);
            var (_, sale) = Assert.Single(_requests);
            Assert.Equal(new[] { $"{steak.Title} 8000 0 0", "Доставка 2000 0 0" },
                sale["params"]!["items"]!.Select(i => $"{i["name"]} {i["price"]} {i["vat"]} {i["vatPercent"]}"));
            // With VAT off, nothing is summed into the order's VAT total.
            Assert.Equal(0m, await _services.Db(db => db.Orders.Where(t => t.Id == order.OrderId).Select(t => t.VATTotal).FirstAsync()));
        }

        // An order closed from outside is sold on the register set for such orders, and its receipt keeps the
        // register's reply, which a later refund on that register reads.
        [Fact]
        public async Task SaleFromExternal_Smartone_KeepsTheRegistersReplyWithTheReceipt()
        {
            var workerId = await _services.AdminId();
            var tea = await _services.AddProduct(20m);
            var order = await _services.CreateOrder(new CreateOrderDto
            {
                WorkerId = workerId, OrderType = OrderType.TakeAway,
                OrderItems = new[] { AppData.Item(tea, 1) }, OrderPayments = new[] { AppData.Pay(await _services.MethodId(AppData.Cash), 20m) }
            });
            // A second listener with its own reply, carrying a document id, fiscal fields and an
            // rrn. It does not record requests.
            using var register = new LocalHost((request, body) => (200, "application/json",
                Encoding.UTF8.GetBytes("{\"status\":\"success\",\"code\":0,\"documentID\":5,\"fiscalID\":\"FS-9\",\"fiscalNum\":\"9\",\"rrn\":\"RRN-1\"}")));
            // Only the database row is switched to SmartOneOne; the cached setting is left as it
            // was.
            await _services.Db(async db => { (await db.VCRSettings.FindAsync(_setting.Id))!.VCR = VCRType.SmartOneOne; return await db.SaveChangesAsync(); });
            var device = await _services.Add(new VCRDevice { Title = "External register", Url = register.Url, Token = Guid.NewGuid().ToString(), MerchantId = "M-1" });
            // Points the external-device setting at the new device and keeps the old value for
            // finally.
            var external = await _services.Db(async db => { var s = await db.ApplicationSetting.FirstAsync(); var was = s.ExternalVCRDeviceId; s.ExternalVCRDeviceId = device.Id; await db.SaveChangesAsync(); return was; });
            try
            {
                using var scope = _services.CreateScope();
                var completed = await scope.ServiceProvider.GetRequiredService<IOrderCompleteService>().CompleteOrder(order.OrderId, workerId);
                Assert.True(completed.IsSuccess, completed.Message);

                // Only the order id is given; the register comes from the external-device setting.
                var response = await scope.ServiceProvider.GetRequiredService<IVCRManager>().SaleFromExternal(order.OrderId);

                Assert.True(response.Success, response.Error);
                var sale = await _services.Db(db => db.OrderVCRSales.FirstAsync(t => t.OrderId == order.OrderId));
                Assert.Equal("FS-9", sale.FiscalSign);
                // DataJson holds the register's reply. The "{}" fallback makes a missing reply
                // fail on the rrn assertion instead of throwing in the parse.
                Assert.Equal("RRN-1", (string)JObject.Parse(sale.DataJson ?? "{}")["rrn"]);
            }
            finally
            {
                // Restores the saved external device even if an assertion failed.
                await _services.Db(async db => { (await db.ApplicationSetting.FirstAsync()).ExternalVCRDeviceId = external; return await db.SaveChangesAsync(); });
            }
        }

        // Cancelling a fiscalised (completed) order from outside sends the sale's lines back as a refund that names the
        // stored receipt; a refunded sale is not refunded again.
        [Fact]
        public async Task Refund_AfterCancel_SendsTheReceiptOfTheSale_OnlyOnce()
        {
            var workerId = await _services.AdminId();
            var cake = await _services.AddProduct(25m);
            var order = await _services.CreateOrder(new CreateOrderDto
            {
                WorkerId = workerId, OrderType = OrderType.TakeAway,
                OrderItems = new[] { AppData.Item(cake, 2) }, OrderPayments = new[] { AppData.Pay(await _services.MethodId(AppData.Card), 50m) }
            });
            // The sale goes through the Evnovik path, so its body has Items and Payments.
            Assert.True((await Sell(order.OrderId, workerId)).Success);
            var sale = _requests.Single().Body;
            // Cleared, so the refund is the only request checked afterwards.
            _requests.Clear();

            // As OrderCompleteManager.CancelOrder does for an external cancel: cancel, then refund in the same scope.
            using var scope = _services.CreateScope();
            // The cancel is flagged as coming from outside, as in the external cancel path.
            var cancel = new CancelOrderDto(order.OrderId, workerId, false, null, "test") { CancelingFromExternal = true };
            Assert.True((await scope.ServiceProvider.GetRequiredService<IOrderCancelService>().Cancel(cancel)).IsSuccess);
            var manager = scope.ServiceProvider.GetRequiredService<IVCRManager>();
            var refund = await manager.Refund(order.OrderId);

            Assert.True(refund.IsSuccess, refund.Message);
            var (path, body) = Assert.Single(_requests);
            Assert.Equal("/api/refund", path);
            // The refund sends back the sale's lines and payments exactly as they were sent,
            // compared as JSON text.
            Assert.Equal(sale["Items"]!.ToString(), body["Items"]!.ToString());
            Assert.Equal(sale["Payments"]!.ToString(), body["Payments"]!.ToString());
            // RefundInfo repeats what the listener returned for the sale: terminal, receipt
            // sequence as a number, fiscal sign and the DateTime string.
            Assert.Equal(("T-1", 7UL, "FS-1", "20261214120000"), ((string)body["RefundInfo"]!["TerminalID"], (ulong)body["RefundInfo"]!["ReceiptSeq"], (string)body["RefundInfo"]!["FiscalSign"], (string)body["RefundInfo"]!["DateTime"]));
            // The refund row is linked to the sale the refund names.
            Assert.True(await _services.Db(db => db.OrderVCRRefunds.AnyAsync(t => t.OrderVCRSaleId == refund.Value.OrderVCRSaleId)));
            // A second refund of the same sale fails and sends no request, so the list still holds
            // one.
            Assert.False((await manager.Refund(order.OrderId)).IsSuccess);
            Assert.Single(_requests);
        }

        // A register with a login keeps its password encrypted under the configured key; the sale reads it and goes through.
        [Fact]
        public async Task SaleFromDesktop_DeviceWithLoginAndStoredPassword_Sells()
        {
            var workerId = await _services.AdminId();
            var tea = await _services.AddProduct(20m);
            var order = await _services.CreateOrder(new CreateOrderDto
            {
                WorkerId = workerId, OrderType = OrderType.TakeAway,
                OrderItems = new[] { AppData.Item(tea, 1) }, OrderPayments = new[] { AppData.Pay(await _services.MethodId(AppData.Cash), 20m) }
            });
            // Encrypts "secret" under the configured Vcr:PasswordKey, as it would be stored for a
            // device with a login.
            var password = HashDecryptor.EncryptPlainTextToCipherText("secret", _services.GetRequiredService<IConfiguration>()["Vcr:PasswordKey"]);

            var response = await Sell(order.OrderId, workerId, password: password);

            Assert.True(response.Success, response.Error);
            Assert.Single(_requests);
        }

        // As OrderCompleteManager does: complete the order, then fiscalise it in the same scope.
        private async Task<VCRResponse> Sell(int orderId, int workerId, VCRType type = VCRType.Evnovik, string password = null)
        {
            // The provider is set on the cached setting and on the database row, so both agree for
            // the sale that follows.
            _setting.VCR = type;
            await _services.Db(async db => { (await db.VCRSettings.FindAsync(_setting.Id))!.VCR = type; return await db.SaveChangesAsync(); });
            // Each call adds a new device pointing at this test's listener. A login is set only
            // when a password is given.
            var device = await _services.Add(new VCRDevice { Title = "Register", Url = _register.Url, Token = Guid.NewGuid().ToString(), Login = password == null ? null : "kassa", HashedPassword = password });
            using var scope = _services.CreateScope();
            // The order is completed first in the same scope, and the sale is refused there if
            // completion failed.
            var completed = await scope.ServiceProvider.GetRequiredService<IOrderCompleteService>().CompleteOrder(orderId, workerId);
            Assert.True(completed.IsSuccess, completed.Message);
            // The device entity is handed straight to the sale.
            return await scope.ServiceProvider.GetRequiredService<IVCRManager>().SaleFromDesktop(orderId, device);
        }

        public async Task InitializeAsync()
        {
            // Each test starts with a newly opened shift for a new worker.
            await _services.OpenShiftOfNewWorker();
            _register = new LocalHost((request, body) =>
            {
                // Records the URL path and the body parsed as JSON; a body that is not JSON throws
                // here.
                _requests.Add((request.Url!.AbsolutePath, JObject.Parse(body)));
                // A fixed success reply whose fields are what the tests later expect to find
                // stored.
                return (200, "application/json", Encoding.UTF8.GetBytes("{\"Success\":true,\"Data\":{\"Id\":\"R-1\",\"TerminalID\":\"T-1\",\"FiscalSign\":\"FS-1\",\"ReceiptSeq\":\"7\",\"QRCodeURL\":\"https://qr\",\"DateTime\":\"20261214120000\"},\"Info\":{\"terminalId\":\"T-1\",\"receiptSeq\":\"7\",\"fiscalSign\":\"FS-1\",\"qrCodeURL\":\"https://qr\"}}"));
            });

            // What PUT application-setting/vcr does: the active register setting, also in the cache.
            _setting = await _services.Db(async db =>
            {
                // The setting with the lowest id is the one made active and cached.
                var setting = await db.VCRSettings.OrderBy(t => t.Id).FirstAsync();
                // The old values are saved before the tuple assignment on the next line overwrites
                // them.
                _seeded = (setting.IsActive, setting.VCR, setting.UseVAT, setting.VATPercent);
                (setting.IsActive, setting.VCR, setting.UseVAT, setting.VATPercent) = (true, VCRType.Evnovik, true, 12m);
                await db.SaveChangesAsync();
                return setting;
            });
            // Caches the same instance, so later changes to _setting are seen through the cache.
            _services.GetRequiredService<IMemoryCache>().Set("VCR_Setting", _setting);
        }

        public async Task DisposeAsync()
        {
            // Stops this test's listener.
            _register.Dispose();
            // Evicted so later readers load the setting from the database again.
            _services.GetRequiredService<IMemoryCache>().Remove("VCR_Setting");
            await _services.Db(async db =>
            {
                // Found again by id in a new context, since the cached instance is not saved here.
                var setting = await db.VCRSettings.FindAsync(_setting.Id);
                (setting.IsActive, setting.VCR, setting.UseVAT, setting.VATPercent) = _seeded;
                return await db.SaveChangesAsync();
            });
        }
    }
}
