/*
 * Loads the active VCR setting and the first kitchen printer setting from the database once at
 * startup and stores them in the shared memory cache under fixed string keys, so later readers of
 * those keys get them without a query. The database context comes from a scope created for this
 * call and disposed with it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;

namespace TelviDor.WebApi.HostedServices
{
    public class MemoryCacheHostedService : CustomHostedService
    {
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly IMemoryCache _memoryCache;

        public MemoryCacheHostedService(IServiceScopeFactory serviceScopeFactory, IMemoryCache memoryCache)
        {
            _serviceScopeFactory = serviceScopeFactory;
            _memoryCache = memoryCache;
        }

        public override async Task StartAsync(CancellationToken cancellationToken)
        {
            using (var scope = _serviceScopeFactory.CreateScope())
            using (var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>())
            {
                // A sliding window of TimeSpan.MaxValue keeps both entries from expiring through
                // lack of access.
                var cacheEntryOptions = new MemoryCacheEntryOptions().SetSlidingExpiration(TimeSpan.MaxValue);

                var vcrSetting = await db.VCRSettings.FirstOrDefaultAsync(x => x.IsActive);
                // When no matching row exists the key is not set at all, so readers must handle a
                // missing entry.
                if (vcrSetting != null)
                    _memoryCache.Set("VCR_Setting", vcrSetting, cacheEntryOptions);

                var kitchenSetting = await db.PrinterKitchenSetting.FirstOrDefaultAsync();
                
                if (kitchenSetting != null)
                {
                    _memoryCache.Set("PrinterKitchenSetting", kitchenSetting, cacheEntryOptions);
                }
            }
        }
    }
}
