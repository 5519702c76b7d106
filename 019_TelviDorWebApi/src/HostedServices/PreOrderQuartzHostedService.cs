/*
 * Ten seconds after the host starts, reads every pre-order in the Active state and asks the
 * notification manager to register a notification for each by id. Logger, manager and database
 * context all come from one scope that lives for the whole pass.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Enumerations;
using TelviDor.WebApi.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using TelviDor.Domain.Enumerations;

namespace TelviDor.WebApi.HostedServices
{
    public class PreOrderQuartzHostedService : BackgroundService
    {
        private readonly IServiceScopeFactory _serviceScopeFactory;

        public PreOrderQuartzHostedService(IServiceScopeFactory serviceScopeFactory)
        {
            _serviceScopeFactory = serviceScopeFactory;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // DoWork runs only once after this wait, so pre-orders that become active later are
            // not registered by this service.
            await Task.Delay(TimeSpan.FromSeconds(10));
            await DoWork();
        }
        
        private async Task DoWork()
        {
          
            using (var scope = _serviceScopeFactory.CreateScope())
            {
                var logger = scope.ServiceProvider.GetRequiredService<ILogger<PreOrderQuartzHostedService>>();
                var preOrderNotificationManager = scope.ServiceProvider.GetRequiredService<IPreOrderNotificationManager>();
         
                using var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();
                   
                // ToListAsync materializes the list first, so the loop works on a fixed set of
                // active pre-orders.
                var preOrders = await db.PreOrders.Where(t => t.State == PreOrderState.Active).ToListAsync();
                
                // Each registration has its own try, so a failed one logs the error and the
                // remaining pre-orders are still registered.
                foreach (var preOrder in preOrders)
                {
                    try
                    {
                        await preOrderNotificationManager.RegisterNotification(preOrder.Id);
                    }
                    catch (Exception e)
                    {
                       logger.LogError($"{e.ToString()}");
                    }
                }
            }
        }
    }
}
