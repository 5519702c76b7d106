using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Quartz;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Tests.Application;
using TelviDor.WebApi;
using TelviDor.WebApi.HostedServices;
using TelviDor.WebApi.Services;
using TelviDor.WebApi.Stores;
using Xunit;

namespace TelviDor.Tests.Server
{
    // The server's background jobs, as its host builds and runs them.
    [Collection("server")]
    public class BackgroundJobTests(ServerFixture fixture)
    {
        // With "Backup" on, the job's first run dumps the server's database (its connection string in the form of
        // appsettings.json) into today's file beside the server.
        [Fact]
        public async Task Backup_DumpsTheServersDatabase_IntoTodaysFile()
        {
            var settings = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string> { ["Backup"] = "true" }).Build();
            var job = ActivatorUtilities.CreateInstance<BackupHostedService>(fixture.Services, (IConfiguration)settings);
            var file = Path.Combine(@"C:\", "Telvidor_backups", $"{DateTime.Now:dd_MM_yyyy}.sql");

            await job.StartAsync(default);
            for (var i = 0; i < 60 && !(File.Exists(file) && (await File.ReadAllTextAsync(file)).Contains("PostgreSQL database dump complete")); i++)
                await Task.Delay(500);

            Assert.Contains("CREATE TABLE public.\"KDSOutboxMessages\"", await File.ReadAllTextAsync(file));
        }

        // The cleanup keeps delivered kitchen messages for four hours: one delivered five hours ago goes, one
        // delivered three hours ago and an undelivered one stay.
        [Fact]
        public async Task KdsOutboxCleanup_RemovesMessagesDeliveredMoreThanFourHoursAgo()
        {
            var terminal = await fixture.Services.Add(new Terminal { Title = "KDS", Token = Guid.NewGuid().ToString(), IsActive = true, IsKDS = true });
            Task<KDSOutboxMessage> Message(int? deliveredHoursAgo) => fixture.Services.Add(new KDSOutboxMessage
            {
                TerminalId = terminal.Id, Payload = "{}", CreatedAt = DateTime.Now.AddHours(-6),
                DeliveredAt = deliveredHoursAgo.HasValue ? DateTime.Now.AddHours(-deliveredHoursAgo.Value) : null
            });
            var (_, recent, undelivered) = (await Message(5), await Message(3), await Message(null));

            // Its first cleanup runs on start.
            var job = ActivatorUtilities.CreateInstance<KDSOutboxCleanupHostedService>(fixture.Services);
            Task<List<long>> Left() => fixture.Services.Db(db => db.KDSOutboxMessages.Where(t => t.TerminalId == terminal.Id).OrderBy(t => t.Id).Select(t => t.Id).ToListAsync());
            await job.StartAsync(default);
            for (var i = 0; i < 50 && (await Left()).Count == 3; i++)
                await Task.Delay(200);
            await job.StopAsync(default);

            Assert.Equal(new[] { recent.Id, undelivered.Id }, await Left());
        }

        // The call-centre status poll outlives a pass whose database is out of reach (here a database that does not
        // exist): the next pass, 15 seconds on, takes the cloud's status of the order.
        [Fact]
        public async Task CallCenterOrderStatusPoll_GoesOn_AfterAPassWithTheDatabaseOutOfReach()
        {
            var order = await fixture.Services.Add(new Order { OrderType = OrderType.CallCenter, Created = DateTime.Now, OrderNumber = "cc-poll" });
            var cloudId = Random.Shared.Next(100000, 900000);
            var outbox = await fixture.Services.Add(new CallCenterOrderOutbox { OrderId = order.Id, WebEvnovikOrderId = cloudId, Version = 1, CreatedAt = DateTime.Now });
            await using var cloud = new Cloud(fixture.Services, (path, _) => path == $"/api/v2/call-center-order/{cloudId}/status"
                ? new { Success = true, Value = new { Status = 4, OrderNumber = "cc-77" } } : null);

            var job = ActivatorUtilities.CreateInstance<CallCenterOrderHostedService>(fixture.Services, (IServiceScopeFactory)new DatabaseOutOfReachOnce(fixture.Services));
            Task<CallCenterOrderOutbox> Row() => fixture.Services.Db(db => db.CallCenterOrdersOutbox.AsNoTracking().SingleAsync(t => t.Id == outbox.Id));
            await job.StartAsync(default);
            for (var i = 0; i < 90 && !(await Row()).Handled; i++)
                await Task.Delay(500);
            await job.StopAsync(default);

            Assert.Equal((true, CallCenterOrderOutboxStatus.OK), ((await Row()).Handled, (await Row()).Status));
            Assert.Equal("cc-77", await fixture.Services.Db(db => db.Orders.Where(t => t.Id == order.Id).Select(t => t.OrderNumber).SingleAsync()));
        }

        // On start the kitchen holder takes each open order awaiting its external payment with what its payment prints
        // and sends to the kitchen: the ticket of its items, the items and the order.
        [Fact]
        public async Task KitchenItemHolder_OnStart_HoldsTheKitchenTicketOfAnOrderAwaitingPayment()
        {
            var product = await fixture.Services.AddProduct(15000m);
            var order = await fixture.Services.Add(new Order
            {
                OrderType = OrderType.TakeAway, Created = DateTime.Now, OrderNumber = "kh-" + Random.Shared.Next(1000, 9999), Total = 30000m,
                ExternalPaymentStatus = ExternalPaymentStatus.NotPayed,
                OrderItems = new List<OrderItem> { new() { ProductId = product.Id, Price = 15000m, Count = 2, Total = 30000m, Created = DateTime.Now } }
            });

            var job = ActivatorUtilities.CreateInstance<KitchenItemHolderHostedService>(fixture.Services);
            await job.StartAsync(default);
            await job.ExecuteTask!;

            var held = fixture.Services.GetRequiredService<IKitchenItemHolder>().OrderIdToKitchenModel[order.Id];
            Assert.Equal((order.OrderNumber, true, true), (held.KitchenPrintModel?.OrderNumber, held.OrderItemContainer != null, held.OrderItemChangingEntity != null));
        }

        // On start the running time-limited services get their time-limit jobs again, also those stored after one
        // whose service has no schedule (an untimed service).
        [Fact]
        public async Task ServiceRestore_OnStart_RegistersTheTimeLimitJobs_PastAnItemWhoseServiceHasNoSchedule()
        {
            var workerId = await fixture.Services.AdminId();
            var tariff = await fixture.Services.Add(new Tariff { Title = "Hour", Price = 60000m });
            Task<OrderServiceItem> Running(Service service) => fixture.Services.Add(new OrderServiceItem
            {
                Order = new Order { OrderType = OrderType.Table, Created = DateTime.Now, OrderNumber = "svc-" + Random.Shared.Next(1000, 9999) },
                Service = service, IsStarted = true, TimeLimit = TimeSpan.FromHours(1), CreatedAt = DateTime.Now, WorkerStartedId = workerId,
                Intervals = new List<OrderServiceItemInterval> { new() { StartedAt = DateTime.Now, TariffId = tariff.Id, Price = tariff.Price } }
            });
            await Running(new Service { Title = "Untimed", IsActive = true });
            var timed = await Running(new Service { Title = "Billiard", IsActive = true, RateSchedule = new RateSchedule { TimingStep = TimeSpan.FromMinutes(1) } });

            await ActivatorUtilities.CreateInstance<ServiceQuartzHostedService>(fixture.Services).StartAsync(default);

            var scheduler = await fixture.Services.GetRequiredService<ISchedulerFactory>().GetScheduler();
            Assert.True(await scheduler.CheckExists(new JobKey($"{timed.OrderId}-order-service")));
        }

        private sealed class DatabaseOutOfReachOnce(IServiceProvider services) : IServiceScopeFactory
        {
            private bool _outOfReach = true;

            public IServiceScope CreateScope()
            {
                var scope = services.CreateScope();
                if (_outOfReach)
                {
                    _outOfReach = false;
                    var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>().Database;
                    db.SetConnectionString(db.GetConnectionString()!.Replace("telvidor_test_", "telvidor_absent_"));
                }
                return scope;
            }
        }
    }
}
