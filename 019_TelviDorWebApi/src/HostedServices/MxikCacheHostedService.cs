/*
 * Refreshes mxik data in the background: a minute after start, and then every six hours, it
 * creates a scope, resolves IMxikCacheService and calls its load method. ApiException,
 * TimeoutException and HttpRequestException are swallowed without logging, any other exception is
 * logged as an error, and in each case the loop goes on to the next six-hour wait.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using TelviDor.Shared.Responses;
using TelviDor.Synchronization.Api.Contracts;
using TelviDor.WebApi.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.HostedServices
{
    public class MxikCacheHostedService : BackgroundService
    {
        private readonly IServiceScopeFactory _scopeFactory;
        private readonly ILogger<MxikCacheHostedService> _logger;

        public MxikCacheHostedService(
            IServiceScopeFactory scopeFactory,
            ILogger<MxikCacheHostedService> logger
        )
        {
            _scopeFactory = scopeFactory;
            _logger = logger;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            _logger.LogInformation("MxikCacheHostedService started");
            while (!stoppingToken.IsCancellationRequested)
            {
                await PublishAsync(stoppingToken);
            }
        }

        private async Task PublishAsync(CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                await Task.Delay(TimeSpan.FromSeconds(60));
                // A new async scope each round gives the service fresh scoped dependencies,
                // disposed when the iteration ends.
                await using var scope = _scopeFactory.CreateAsyncScope();

                var mxikSync = scope.ServiceProvider.GetRequiredService<IMxikCacheService>();
                try
                {
                    await mxikSync.LoadMxikDataFromWebEvnovik();
                }
                catch (ApiException )
                {
                    // ignore
                }
                catch (TimeoutException )
                {
                    // ignore
                }
                catch (HttpRequestException )
                {
                    // ignore
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Что то пошло не так при попытке загрузить данные mxik");
                }

                // Cancellation during this wait ends it at once with an exception that leaves
                // PublishAsync and ExecuteAsync.
                await Task.Delay(TimeSpan.FromHours(6), ct);
            }
        }
    }
}
