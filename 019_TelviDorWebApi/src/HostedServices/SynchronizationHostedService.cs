/*
 * Sends stored synchronization data on a timer, but only when the first SynchronizationSetting row
 * allows it at startup. The timer first fires four hours after start and then every ten hours. A
 * tick sends only on its first run or when the local hour is between 1 and 6. The send runs on a
 * thread-pool task through an ISynchronizationSender from a fresh scope. After every send attempt,
 * successful or not, the IsSync cache entry is removed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TelviDor.Infrastructure.Context;
using TelviDor.WebApi.Services.SynchronizationServer;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.HostedServices
{
    public class SynchronizationHostedService : CustomHostedService
    {
        /// <summary>
        /// Lets the first timer tick send whatever the time of day; it is cleared before that send
        /// starts.
        /// </summary>
        private bool _firstTime;
        private Timer _timer;

        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly IMemoryCache _memoryCache;
        private readonly ILogger<SynchronizationHostedService> _logger;
        public SynchronizationHostedService(IServiceScopeFactory serviceScopeFactory, IMemoryCache memoryCache, ILogger<SynchronizationHostedService> logger)
        {
            _firstTime = true;
            _serviceScopeFactory = serviceScopeFactory;
            _memoryCache = memoryCache;
            _logger = logger;
        }
        public override async Task StartAsync(CancellationToken cancellationToken)
        {
            bool canSync = await CanSync();
            if(canSync)
            {
                // Example: started at 12:00, the tick at 16:00 sends as the first run, the tick at
                // 02:00 sends because the hour is in range, and the tick at 12:00 is skipped. With
                // sync disabled no timer is created, and the setting is not read again until the
                // next start.
                _timer = new Timer(DoWork, null, TimeSpan.FromHours(4), TimeSpan.FromHours(10));
            }
        }

        private void DoWork(object state)
        {
            var now = DateTime.Now;
            // Hours 1 to 6 inclusive cover 01:00 through 06:59 local time.
            if ((now.Hour >= 1 && now.Hour <= 6) || _firstTime)
            {
                _firstTime = false;
                SendDataInner();
            }
        }

        private void SendDataInner()
        {
            // Fire-and-forget, so the timer callback returns at once; exceptions are caught inside
            // the task because nothing awaits it.
            Task.Run(async () =>
            {
                _logger.LogInformation("Start to send");
                try
                {
                    using (var scope = _serviceScopeFactory.CreateScope())
                    {
                        var syncSender = scope.ServiceProvider.GetRequiredService<ISynchronizationSender>();
                        await syncSender.SendAllStoredData();
                    }
                }
                catch (Exception e)
                {
                    _logger.LogError(e.ToString());
                }
                finally
                {
                    _memoryCache.Remove("IsSync");
                }
            });
        }

        private async Task<bool> CanSync()
        {
            using (var factory = _serviceScopeFactory.CreateScope())
            {
                using (var context = factory.ServiceProvider.GetRequiredService<TelviDorDbContext>())
                {
                    // With no settings row, settings is null and sync is treated as disabled.
                    var settings = await context.SynchronizationSetting.FirstOrDefaultAsync();
                    return settings?.CanSync ?? false;
                }
            }
        }


    }
}
