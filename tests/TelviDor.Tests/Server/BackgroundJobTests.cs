using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using TelviDor.Domain.Entities;
using TelviDor.Tests.Application;
using TelviDor.WebApi;
using TelviDor.WebApi.HostedServices;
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
    }
}
