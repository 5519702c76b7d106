/*
 * Once an hour, asks the KDS outbox service to remove delivered messages older than a threshold,
 * using a fresh scope for each run. The first run happens immediately at startup, and the delay
 * follows every attempt, whether or not it succeeded.
 */
using Telvidor.Application.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelviDor.WebApi.HostedServices;


public class KDSOutboxCleanupHostedService : BackgroundService
{
    private readonly ILogger<KDSOutboxCleanupHostedService> _logger;
    private readonly IServiceScopeFactory _serviceScopeFactory;
    /// <summary>
    /// Measured from the end of one run to the start of the next, so the schedule drifts by however
    /// long each cleanup takes.
    /// </summary>
    private static readonly TimeSpan CleanupInterval = TimeSpan.FromHours(1);

    public KDSOutboxCleanupHostedService(
        ILogger<KDSOutboxCleanupHostedService> logger,
        IServiceScopeFactory serviceScopeFactory)
    {
        _logger = logger;
        _serviceScopeFactory = serviceScopeFactory;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        _logger.LogInformation("KDS Outbox cleanup service started");

        while (!stoppingToken.IsCancellationRequested)
        {
            // Errors are logged and swallowed, so one failed cleanup does not stop the hourly
            // schedule.
            try
            {
                using var scope = _serviceScopeFactory.CreateScope();
                var outboxService = scope.ServiceProvider
                    .GetRequiredService<IKDSOutboxService>();

                // The argument is in hours: delivered messages older than four hours.
                await outboxService.CleanupDeliveredMessages(4);

                _logger.LogDebug("KDS Outbox cleanup completed");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error during KDS Outbox cleanup");
            }

            // The wait lies outside the try, so cancellation during it exits the loop through the
            // thrown exception.
            await Task.Delay(CleanupInterval, stoppingToken);
        }
    }
}
