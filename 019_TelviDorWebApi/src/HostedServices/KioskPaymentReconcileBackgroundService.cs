/*
 * Runs kiosk payment reconciliation about once a minute for as long as the host runs. Each pass
 * resolves KioskPaymentService from a new DI scope, and a failed pass is logged without stopping
 * the loop.
 */
using TelviDor.WebApi.Services.Kiosk;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelviDor.WebApi.HostedServices;

/// <summary>
/// Периодически выполняет сверку платежей киоска.
/// </summary>
public class KioskPaymentReconcileBackgroundService : BackgroundService
{
    private static readonly TimeSpan Interval = TimeSpan.FromMinutes(1);

    private readonly ILogger<KioskPaymentReconcileBackgroundService> _logger;
    private readonly IServiceScopeFactory _serviceScopeFactory;

    public KioskPaymentReconcileBackgroundService(
        ILogger<KioskPaymentReconcileBackgroundService> logger,
        IServiceScopeFactory serviceScopeFactory)
    {
        _logger = logger;
        _serviceScopeFactory = serviceScopeFactory;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // The first pass runs only after one full interval, so nothing is reconciled during the
        // first minute after start.
        await Task.Delay(Interval, stoppingToken);

        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                // A fresh scope per pass gives scoped dependencies a new lifetime each minute and
                // disposes them when the pass ends.
                using var scope = _serviceScopeFactory.CreateScope();
                var paymentService = scope.ServiceProvider.GetRequiredService<KioskPaymentService>();
                await paymentService.ReconcileAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error during kiosk payment reconcile");
            }

            // The delay starts after a pass ends, so passes never overlap and the period is one
            // minute plus the pass time.
            await Task.Delay(Interval, stoppingToken);
        }
    }
}
