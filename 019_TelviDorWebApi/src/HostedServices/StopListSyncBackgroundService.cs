/*
 * Mirrors product stop-list changes to a remote store through the StopListOutboxes table. At start
 * it reads the stop-list setting once and quits if sending is disabled. Otherwise it purges sent
 * rows older than seven days and, if the outbox is then empty, seeds it with a snapshot of the
 * whole stop list. It then loops until stopped, sending unsent rows in batches through
 * IStopListSyncService and marking them sent on success. Each step creates its own scope, so every
 * pass gets a fresh database context.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Telvidor.Application.Common.Options;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.WebApi.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Collections.Generic;
using System.Linq;

namespace TelviDor.WebApi.HostedServices
{
    /// <summary>
    /// Pushes stock-limit changes to the online store through an outbox table. It does nothing
    /// unless NotifyWebEvnovik is enabled.
    /// </summary>
    public class StopListSyncBackgroundService: BackgroundService
    {
        private readonly ILogger<StopListSyncBackgroundService> _logger;
        private readonly IOptions<StopListOption> _options;
        private readonly IServiceScopeFactory _serviceScopeFactory;

        public StopListSyncBackgroundService(ILogger<StopListSyncBackgroundService> logger, 
            IOptions<StopListOption> options,
            IServiceScopeFactory serviceScopeFactory)
        {
            _logger = logger;
            _options = options;
            _serviceScopeFactory = serviceScopeFactory;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // The saved stop-list setting (the configuration's until one is saved), read at start.
            StopListSetting options;
            using (var scope = _serviceScopeFactory.CreateScope())
            {
                options = await scope.ServiceProvider.GetRequiredService<IStopListSettingService>().GetAsync();
            }

            // The setting is read only here, so turning sending on or off takes effect at the next
            // service start.
            if (!options.NotifyWebEvnovik)
            {
                return;
            }

            using (var scope = _serviceScopeFactory.CreateScope())
            {
                var dbContext = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();

                var old = DateTime.UtcNow.AddDays(-7);

                var sentMessages = await dbContext.StopListOutboxes
                    .Where(t => t.Sent && t.SentAt < old)
                    .ToListAsync();
                dbContext.StopListOutboxes.RemoveRange(sentMessages);
                await dbContext.SaveChangesAsync();

                var any = await dbContext.StopListOutboxes.AnyAsync();

                if (!any)
                {
                    // The snapshot covers non-deleted products with an ArticulId above zero. An
                    // inactive stop-list entry is sent as unlimited, and Remainder becomes the
                    // quantity.
                    var items = await dbContext.ProductsStopList
                        .Where(t => !t.Product.IsDeleted && t.Product.ArticulId > 0)
                        .Select(t => new StopListOutbox
                        {
                            ArticulId = t.Product.ArticulId,
                            IsUnlimited = !t.IsActive,
                            ProductName = t.Product.Title,
                            Quantity = t.Remainder,
                            Timestamp = DateTime.Now,

                        }).ToListAsync();
                    dbContext.StopListOutboxes.AddRange(items);
                    await dbContext.SaveChangesAsync();
                }
            }

            // Out-of-range values fall back: an interval of 3 or 200 becomes 5 seconds while 30
            // stays 30, and a throttle of 10 becomes 15 while 20 stays 20.
            var delay = options.Interval <= 5 || options.Interval > 100 ? 5 : options.Interval;
            var throttle = options.Throttle <= 10 || options.Throttle > 100 ? 15 : options.Throttle;

            _logger.LogInformation("Stop list webalipos configured interval {Seconds} seconds Throttle: {Throttle} seconds", delay, throttle);

            var throttlePeriod = TimeSpan.FromSeconds(throttle);
            var checkInterval = TimeSpan.FromSeconds(delay);

            while (!stoppingToken.IsCancellationRequested)
            {
                var now = DateTime.Now;
                using (var scope = _serviceScopeFactory.CreateScope())
                {
                    var sync = scope.ServiceProvider.GetRequiredService<IStopListSyncService>();
                    var dbContext = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();

                    var throttleAgo = now - throttlePeriod;


                    try
                    {
                        // Only rows at least the throttle period old are taken, oldest first and
                        // at most 50 per pass. For example, a row created at time t with a
                        // 15-second throttle waits until t plus 15 seconds.
                        var toSend = await dbContext.StopListOutboxes.Where(o => !o.Sent && o.CreatedAt <= throttleAgo)
                            .OrderBy(o => o.CreatedAt).Take(50).ToListAsync();

                        if (!toSend.Any())
                        {
                            // With nothing due it waits once here, and continue skips the delay at
                            // the end of the loop.
                            await Task.Delay(checkInterval, stoppingToken);
                            continue;
                        }

                        if (await sync.SendChangesAsync(toSend.Select(t => new StopListChange
                            {
                                Timestamp = t.Timestamp,
                                Quantity = t.Quantity,
                                IsUnlimited = t.IsUnlimited,
                                ProductId = t.ArticulId
                            })))
                        {
                            // Rows are flagged only when the sync service reports success, so a
                            // batch that fails stays unsent and is picked up again on a later
                            // pass.
                            foreach (var item in toSend)
                            {
                                item.Sent = true;
                                item.SentAt = DateTime.Now;
                            }

                            await dbContext.SaveChangesAsync();
                        }
                        else
                        {
                            // After a failed send it pauses a minute before the usual interval.
                            // This wait ignores the stopping token.
                            await Task.Delay(TimeSpan.FromMinutes(1));
                        }
                    }
                    catch (Exception e)
                    {
                        // Errors are logged and the loop goes on. Cancellation of the wait inside
                        // the try also lands here, and the delay below then ends the method.
                        _logger.LogError(e, "Stop list background service");
                    }
                }

                await Task.Delay(checkInterval, stoppingToken);
            }
        }
    }
}
