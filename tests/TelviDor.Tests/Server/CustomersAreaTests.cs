/*
 * Tests call controller actions through the shared server fixture and seed or read rows directly
 * through fixture.Services, then check the results through the controller or the database. Each
 * test instance gets a random tag that is added to titles and names. Tests then filter shared
 * tables by that tag, so rows left by other tests in the "server" collection don't affect the
 * counts. Tests that change single-row settings save the current value first and write it back in
 * a finally block. The kiosk test passes a DispatchProxy in place of the hub context, so it can
 * capture what the controller pushes to the kiosks.
 */
using System.Reflection;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.Tests.Application;
using TelviDor.WebApi.Controllers;
using TelviDor.WebApi.Hubs;
using TelviDor.WebApi.Services;
using Xunit;

namespace TelviDor.Tests.Server
{
    // User cards, waiter percentages, customers, settings, Yandex map tokens, halls and
    // tables, SMS templates and time-billed services, through the controllers as the server
    // builds them (their HTTP routes are refused while the licence is expired).
    [Collection("server")]
    public class CustomersAreaTests(ServerFixture fixture)
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own tag: the first 8
        /// hex characters of a GUID in "N" format. The EndsWith(_tag) filters below depend on it
        /// being the suffix of every title.
        /// </summary>
        private readonly string _tag = Guid.NewGuid().ToString("N")[..8];

        [Fact]
        public async Task UserCards_AreCreatedListedUpdatedAndDeleted()
        {
            await fixture.Call<UserCardController, IActionResult>(c => c.Create(new UserCardDto { Title = "Main " + _tag, CardNumber = "8600123412341234", ExpiredAt = "12/27", AutoWithdrawal = true }));
            await fixture.Call<UserCardController, IActionResult>(c => c.Create(new UserCardDto { Title = "Reserve " + _tag, CardNumber = "9860123412345678", ExpiredAt = "01/28" }));
            // GetAll also returns cards created by other tests, so the list is cut to this tag.
            // The next assertion expects the two cards in the order they were created, and mine[0]
            // and mine[1] rely on that order.
            var mine = (await fixture.Call<UserCardController, IEnumerable<UserCardDto>>(c => c.GetAll())).Where(t => t.Title.EndsWith(_tag)).ToList();
            Assert.Equal(new[] { "8600123412341234", "9860123412345678" }, mine.Select(t => t.CardNumber));

            // The update DTO carries no card number or expiry, yet the final assertion expects
            // ExpiredAt to still be "12/27". The update therefore has to leave fields it isn't
            // given unchanged.
            await fixture.Call<UserCardController, IActionResult>(c => c.Update(new UserCardUpdateDto { Id = mine[0].Id, Title = "Salary " + _tag, AutoWithdrawal = false }));
            await fixture.Call<UserCardController, IActionResult>(c => c.Delete(mine[1].Id));

            var left = Assert.Single((await fixture.Call<UserCardController, IEnumerable<UserCardDto>>(c => c.GetAll())).Where(t => t.Title.EndsWith(_tag)));
            Assert.Equal(("Salary " + _tag, false, "12/27"), (left.Title, left.AutoWithdrawal, left.ExpiredAt));
        }

        // Progress counts the waiter's orders of the active shift above MinimumOrderValue; the
        // share of them at or above OrderValue is the progress. The setting (one row) is put
        // back at the end: an active one changes the percents of every shift that closes.
        [Fact]
        public async Task WaiterProgress_IsTheShareOfValuableOrders_UnderTheUpdatedSetting()
        {
            // Read before the try, so that the finally block can always write the original setting
            // back, even when an assertion fails.
            var saved = await fixture.Call<WorkerPercentageController, WorkerPercentSetting>(c => c.GetSetting());
            try
            {
                // With MinimumOrderValue 10 and OrderValue 50, the orders below (60, 30, 5) give:
                // 5 is not counted, 60 and 30 are counted, and only 60 is valuable.
                await fixture.Call<WorkerPercentageController, IActionResult>(c => c.UpdateSetting(new WorkerPercentSetting
                {
                    MinimumOrdersCount = 1, OrderValue = 50m, PercentageOrders = 40, MinimumOrderValue = 10m, IsActive = true,
                    WorkerPercentSettingItems = new[] { new WorkerPercentSettingItem { OrderType = OrderType.DineIn, IncreasedPercentage = 7.5m } }
                }));
                // Only a DineIn item was sent, yet the read-back has a TakeAway item with 0. The
                // setting is served with one item per order type, and any type that was not given
                // gets zero.
                var setting = await fixture.Call<WorkerPercentageController, WorkerPercentSetting>(c => c.GetSetting());
                Assert.Equal(7.5m, setting.WorkerPercentSettingItems.Single(t => t.OrderType == OrderType.DineIn).IncreasedPercentage);
                Assert.Equal(0m, setting.WorkerPercentSettingItems.Single(t => t.OrderType == OrderType.TakeAway).IncreasedPercentage);

                // A new worker's shift is opened, and that worker is the cashier on the orders.
                // Progress is counted over the orders of that active shift.
                var (cashierId, _) = await fixture.Services.OpenShiftOfNewWorker();
                var waiter = await fixture.Services.Add(new Worker { Name = "Waiter " + _tag, Code = Random.Shared.Next(100000, 999999).ToString(), WorkerType = WorkerType.Waiter });
                var cash = await fixture.Services.MethodId(AppData.Cash);
                // Each order gets its own product at that price. Each is paid in cash for the full
                // amount and completed at once, so all three count as the waiter's finished
                // orders.
                foreach (var price in new[] { 60m, 30m, 5m })
                    await fixture.Services.CreateOrder(new CreateOrderDto
                    {
                        WorkerId = cashierId, WaiterId = waiter.Id, OrderType = OrderType.TakeAway, InstantlyCompleteOrder = true,
                        OrderItems = new[] { AppData.Item(await fixture.Services.AddProduct(price), 1) }, OrderPayments = new[] { AppData.Pay(cash, price) }
                    });

                // GetProgress returns an ObjectResult whose Value is a
                // Result<WorkerOrderProgress>. If either cast does not fit, it throws and the test
                // fails.
                var progress = (Result<WorkerOrderProgress>)((ObjectResult)await fixture.Call<WorkerPercentageController, IActionResult>(c => c.GetProgress(waiter.Id))).Value;
                // The trace gives 2 counted orders (60 and 30), 1 of them at or above 50 (the 60),
                // and 1 / 2 = 50 percent.
                Assert.Equal((2, 1, 50d), (progress.Value.TotalOrdersCount, progress.Value.MoreThanMaxOrdersCount, progress.Value.CurrentProgress));
            }
            finally
            {
                await fixture.Call<WorkerPercentageController, IActionResult>(c => c.UpdateSetting(saved));
            }
        }

        [Fact]
        public async Task Customers_AreFoundByNameOrPhone_AndTheirPhonesChecked()
        {
            // "+99890" followed by seven random digits makes a number that is unlikely to exist
            // already. That matters for the existence checks at the end.
            var phone = "+99890" + Random.Shared.Next(1000000, 9999999);
            await fixture.Call<CustomerController, IActionResult>(c => c.CreateCustomer(new Customer { FIO = "Alisher Karimov " + _tag, PhoneNumber = phone }));
            await fixture.Call<CustomerController, IActionResult>(c => c.CreateCustomer(new Customer { FIO = "Dilnoza Karimova " + _tag, PhoneNumber = "+99891" + Random.Shared.Next(1000000, 9999999) }));

            // Both customers carry the tag in their FIO. The second argument limits the result:
            // with 7 both come back, with 1 only one does.
            Assert.Equal(2, (await fixture.Call<CustomerController, IEnumerable<Customer>>(c => c.SearchCustomers(_tag, 7))).Count());
            Assert.Single(await fixture.Call<CustomerController, IEnumerable<Customer>>(c => c.SearchCustomers(_tag, 1)));
            // phone[1..] drops the leading '+', and the search still finds exactly one customer.
            // So a search by phone matches the digits within the stored number.
            Assert.Equal("Alisher Karimov " + _tag, Assert.Single(await fixture.Call<CustomerController, IEnumerable<Customer>>(c => c.SearchCustomers(phone[1..], 7))).FIO);
            Assert.True(await fixture.Call<CustomerController, bool>(c => c.CheckPhoneExists(phone)));
            // Adding a "0" gives a number that was never stored. The false result shows the check
            // is an exact match, not a prefix match.
            Assert.False(await fixture.Call<CustomerController, bool>(c => c.CheckPhoneExists(phone + "0")));
        }

        // The stop-list setting reads the configuration's values until one is saved; a saved one
        // is what the stock reservation reads. Put back to the configuration's values at the end.
        [Fact]
        public async Task StopListAndQrchikSettings_AreSavedAndServed()
        {
            // The stop-list actions take the service as a parameter instead of from the
            // constructor. The test therefore resolves it from the request's service provider and
            // passes it in.
            var saved = await fixture.Call<ApplicationSettingController, StopListSetting>(c => c.GetStopListSetting(c.HttpContext.RequestServices.GetRequiredService<IStopListSettingService>()));
            try
            {
                await fixture.Call<ApplicationSettingController, IActionResult>(c => c.UpdateStopListSetting(new StopListSetting { NotifyWebEvnovik = true, Interval = 10, Throttle = 20 }, c.HttpContext.RequestServices.GetRequiredService<IStopListSettingService>()));
                var stopList = await fixture.Services.Use<IStopListSettingService, StopListSetting>(s => s.GetAsync());
                Assert.Equal((true, 10, 20), (stopList.NotifyWebEvnovik, stopList.Interval, stopList.Throttle));
            }
            finally
            {
                // The saved value is written back through the service directly, not through the
                // controller.
                await fixture.Services.Use<IStopListSettingService, StopListSetting>(s => s.UpdateAsync(saved));
            }

            // The setting is written with IsActive false and loopback URLs. The update action also
            // receives the integrator WebSocket client, which is resolved from the request
            // services.
            await fixture.Call<ApplicationSettingController, IActionResult>(c => c.UpdateQrchikSetting(new QrchikSetting
            {
                IsActive = false, OrgId = "org-" + _tag, HostUrl = "http://127.0.0.1:5080/qrchik/", WebSocketUrl = "ws://127.0.0.1:5080/qrchik/ws", Token = "tok", PrechequeTimeout = 5
            }, c.HttpContext.RequestServices.GetRequiredService<TelviDor.WebApi.WebSocketClient.IntegratorWebSocketClient>()));
            var qrchik = await fixture.Call<ApplicationSettingController, QrchikSetting>(c => c.GetQrchikSetting());
            Assert.Equal(("org-" + _tag, "ws://127.0.0.1:5080/qrchik/ws", 5), (qrchik.OrgId, qrchik.WebSocketUrl, qrchik.PrechequeTimeout));
        }

        // Websockets are off here (UseWebsockets unset), so there is no running socket to restart.
        [Fact]
        public async Task RestartWebsocket_WithNoRunningSocket_IsRefused()
        {
            // The provider comes from the request services, just as the running server would
            // supply it. The expected answer is a BadRequestObjectResult, not an exception.
            Assert.IsType<BadRequestObjectResult>(await fixture.Call<MagicController, IActionResult>(c => c.RestartWebsocket(c.HttpContext.RequestServices.GetRequiredService<WebSocketClientProvider>())));
        }

        [Fact]
        public async Task YandexToken_ToggleAndReset_AnswerTheToken()
        {
            // The token starts enabled, with 7 of its 10 daily uses spent.
            var token = await fixture.Services.Add(new YandexMapToken { Token = "yx-" + _tag, UsedToday = 7, DailyLimit = 10 });

            // The answer carries the changed token, so the flag can be checked without reading it
            // back.
            var toggled = (YandexMapToken)((ObjectResult)await fixture.Call<YandexMapTokenController, IActionResult>(c => c.ToggleDisabled(token.Id))).Value;
            Assert.Equal(("yx-" + _tag, true), (toggled.Token, toggled.IsDisabled));
            // Resetting sets UsedToday to 0 but leaves IsDisabled as the toggle set it, which is
            // true.
            var reset = (YandexMapToken)((ObjectResult)await fixture.Call<YandexMapTokenController, IActionResult>(c => c.ResetCounter(token.Id))).Value;
            Assert.Equal((0, true), (reset.UsedToday, reset.IsDisabled));
        }

        // An open dine-in order is "not closed" (Closed = DateTime.MinValue), which the table
        // query's SQL reads as 0001-01-01.
        [Fact]
        public async Task Table_ShowsItsOpenOrder()
        {
            // The table is saved together with the hall through its navigation collection. After
            // Add returns, table.Id is set.
            var hall = await fixture.Services.Add(new Hall { Title = "Hall " + _tag, IsActive = true, TableModels = new List<TableModel> { new() { Title = "T1", IsActive = true } } });
            var table = hall.TableModels.Single();
            var product = await fixture.Services.AddProduct(25m);
            // The order has no payments and is not completed, so it stays open on the table. Its
            // total is 2 × 25 = 50.
            var order = await fixture.Services.CreateOrder(new CreateOrderDto
            {
                WorkerId = await fixture.Services.AdminId(), OrderType = OrderType.DineIn, TableModelId = table.Id, OrderItems = new[] { AppData.Item(product, 2) }
            });

            var shown = await fixture.Call<TableController, TableModelDTO>(c => c.GetTableWithActiveOrders(table.Id));
            Assert.Equal((true, order.OrderId, 50m), (shown.HasOrder, shown.OrderId, shown.Total));
        }

        // The seeded templates are of the types the server sends: the order's number and total on
        // completion, and the courier's leaving.
        [Fact]
        public async Task SeededSmsTemplates_AreTheTypesTheServerSends()
        {
            // No setup is needed, because the templates are seeded with the database. Other
            // templates may be present as well, hence Contains.
            var types = (await fixture.Call<SmsConfigController, IEnumerable<SmsTemplateDto>>(c => c.GetAllTemplates())).Select(t => t.Type);
            Assert.Contains(SmsTemplateType.InformationOfOrderIsCompleted, types);
            Assert.Contains(SmsTemplateType.OrderReceived, types);
        }

        [Fact]
        public async Task Service_KeepsTheTariffsOfItsSchedule()
        {
            // Two tariffs with distinct prices, so each schedule item can be matched to its tariff
            // by price.
            var day = await fixture.Services.Add(new Tariff { Title = "Day " + _tag, Price = 60m });
            var evening = await fixture.Services.Add(new Tariff { Title = "Evening " + _tag, Price = 90m });
            // Both Monday items meet at 18:00. The day item runs from TimeSpan.Zero to 18 hours,
            // and the evening item from 18 hours to TimeSpan.Zero.
            await fixture.Call<ServiceController, IActionResult>(c => c.Create(new ServiceRequestDto
            {
                Title = "Billiard " + _tag, IsActive = true, RateSchedule = new RateScheduleDto
                {
                    TimingStep = TimeSpan.FromMinutes(1), MinimumDuration = TimeSpan.FromMinutes(30), RateScheduleItems = new[]
                    {
                        new RateScheduleItemDto { Day = DayOfWeek.Monday, Start = TimeSpan.Zero, End = TimeSpan.FromHours(18), TariffId = day.Id },
                        new RateScheduleItemDto { Day = DayOfWeek.Monday, Start = TimeSpan.FromHours(18), End = TimeSpan.Zero, TariffId = evening.Id }
                    }
                }
            }));
            // Create returns only an IActionResult, so the new service's id is found by listing
            // and matching its tagged title.
            var service = (await fixture.Call<ServiceController, List<GetServiceDto>>(c => c.GetAll())).Single(t => t.Title == "Billiard " + _tag);

            var schedule = await fixture.Call<ServiceController, RateScheduleDto>(c => c.GetServiceRateSchedule(service.Id));
            // Ordered by Start, the items read (0:00, 60) and (18:00, 90). Each item is served
            // with its tariff's price, not only the tariff id.
            Assert.Equal(new[] { (TimeSpan.Zero, 60m), (TimeSpan.FromHours(18), 90m) }, schedule.RateScheduleItems.OrderBy(t => t.Start).Select(t => (t.Start, t.TariffPrice)));
        }

        // A service renamed with its classification and package codes as they were keeps the package names stored for them.
        [Fact]
        public async Task Service_RenamedWithTheSameCodes_KeepsItsPackageNames()
        {
            // Russian and Uzbek package names are stored directly on the entity, bypassing the
            // controller.
            var service = await fixture.Services.Add(new Service { Title = "Sauna " + _tag, Icps = "10899001001000000", PackageCode = "1500", PackageCodeRu = "штука", PackageCodeUz = "dona",
                IsActive = true, RateSchedule = new RateSchedule { TimingStep = TimeSpan.FromMinutes(1) } });
            // The update DTO sets no PackageCodeRu or PackageCodeUz. It sends only the unchanged
            // Icps and PackageCode, with an empty list of schedule items.
            await fixture.Call<ServiceController, IActionResult>(c => c.Update(new ServiceRequestDto
            {
                Id = service.Id, Title = "Spa " + _tag, Icps = service.Icps, PackageCode = service.PackageCode, IsActive = true,
                RateSchedule = new RateScheduleDto { Id = service.RateSchedule.Id, TimingStep = TimeSpan.FromMinutes(1), RateScheduleItems = Array.Empty<RateScheduleItemDto>() }
            }));

            // Read straight from the database, so the check covers what was stored, not what the
            // controller answers.
            var stored = await fixture.Services.Db(db => db.Services.SingleAsync(t => t.Id == service.Id));
            Assert.Equal(("Spa " + _tag, "штука", "dona"), (stored.Title, stored.PackageCodeRu, stored.PackageCodeUz));
        }

        /// <summary>The kiosk hub: keeps what was last sent to all kiosks.</summary>
        public class KioskPush : DispatchProxy
        {
            /// <summary>
            /// Static, and shared by every proxy that Invoke creates. The test reads it after the
            /// call; it holds only the last value sent.
            /// </summary>
            public static object Sent;
            protected override object Invoke(MethodInfo method, object[] args)
            {
                // The hub context's Clients getter returns a second proxy as IHubClients, and that
                // proxy's All getter returns a third as IClientProxy. Any other call is taken to
                // be IClientProxy.SendCoreAsync(method, args, token).
                if (method.Name == "get_Clients") return Create<IHubClients, KioskPush>();
                if (method.Name == "get_All") return Create<IClientProxy, KioskPush>();
                // In SendCoreAsync, args[1] is the object array of hub-method arguments, and its
                // first element is the payload sent to all kiosks.
                Sent = ((object[])args[1])[0];
                return Task.CompletedTask;
            }
        }

        // Kiosk suggestions saved with the settings: one switched off is stored switched off, one deleted is removed,
        // and the kiosks are sent neither, but the one kept on, with its id.
        [Fact]
        public async Task KioskSuggestions_SwitchedOffAndDeleted_AreStoredSo_AndOnlyTheKeptOneIsSentWithItsId()
        {
            // One product serves both as the product that gets suggestions and as its only
            // suggestion.
            var product = await fixture.Services.AddProduct(10m);
            var (off, deleted, kept) = (await fixture.Services.Add(new KioskSuggestionProduct { ProductId = product.Id, IsActive = true, SuggestionProductsIdList = new List<int> { product.Id } }),
                await fixture.Services.Add(new KioskSuggestionProduct { ProductId = product.Id, IsActive = true, SuggestionProductsIdList = new List<int> { product.Id } }),
                await fixture.Services.Add(new KioskSuggestionProduct { ProductId = product.Id, IsActive = true, SuggestionProductsIdList = new List<int> { product.Id } }));
            // The current setting is read so that its UI and package parts can be sent back
            // unchanged.
            var setting = (KioskSettingDto)((OkObjectResult)await fixture.Call<KioskSettingController, IActionResult>(c => c.GetKioskSetting())).Value;
            // The UI setting is converted from the read DTO to the update DTO by a JSON round
            // trip, which maps properties of the same name. The proxy stands in for the kiosk hub
            // context.
            await fixture.Call<KioskSettingController, IActionResult>(c => c.UpdateKioskSetting(new UpdateKioskSettingDto
            {
                KioskUISetting = JsonConvert.DeserializeObject<KioskUISettingUpdateDto>(JsonConvert.SerializeObject(setting.KioskUISetting)),
                KioskPackgeSetting = setting.PackageSetting, DeletedMediaIdList = Array.Empty<int>(), MediaList = Array.Empty<KioskMediaUpdatedDto>(),
                SuggestionProducts = new[]
                {
                    new KisokSuggestionProductUpdatedDto { Id = off.Id, ProductId = product.Id, SuggestionProductsIdList = new List<int> { product.Id }, IsActive = false },
                    new KisokSuggestionProductUpdatedDto { Id = deleted.Id, ProductId = product.Id, SuggestionProductsIdList = new List<int> { product.Id }, IsActive = true, IsDeleted = true },
                    new KisokSuggestionProductUpdatedDto { Id = kept.Id, ProductId = product.Id, SuggestionProductsIdList = new List<int> { product.Id }, IsActive = true }
                }
            }), 1, null, DispatchProxy.Create<IHubContext<KioskHub>, KioskPush>());

            // Only the switched-off and deleted ids are queried. The kept row is checked through
            // what was sent.
            var stored = await fixture.Services.Db(db => db.KioskSuggestionProducts.Where(t => t.Id == off.Id || t.Id == deleted.Id).Select(t => new { t.Id, t.IsActive }).ToListAsync());
            // The switched-off row remains with IsActive false, and the deleted row no longer
            // comes back at all.
            Assert.Equal(new[] { (off.Id, false) }, stored.Select(t => (t.Id, t.IsActive)));
            // The payload captured by the proxy is the full kiosk setting, and its suggestions
            // contain only the kept one's id.
            Assert.Equal(new[] { kept.Id }, ((KioskSettingDto)KioskPush.Sent).KisokSuggestionProducts.Select(t => t.Id));
        }
    }
}
