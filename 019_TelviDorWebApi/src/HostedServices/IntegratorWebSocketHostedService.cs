/*
 * Starts the integrator WebSocket client in the background so that host startup does not wait for
 * a connection. StartAsync launches a retry loop that loads the client's settings and, once they
 * load, starts the client and leaves the loop. A settings failure or any exception waits the same
 * fixed delay and tries again until the start token is cancelled. StopAsync only forwards to the
 * client's StopAsync.
 */
using TelviDor.WebApi.WebSocketClient;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

namespace TelviDor.WebApi.HostedServices;

public class IntegratorWebSocketHostedService : CustomHostedService
{
    private readonly IntegratorWebSocketClient _client;
    private readonly ILogger<IntegratorWebSocketHostedService> _logger;
    /// <summary>
    /// Delay in milliseconds before each retry: 5000 gives one attempt every 5 seconds, both after
    /// unloaded settings and after an exception.
    /// </summary>
    private const int ReconnectIntervalMs = 5000;

    public IntegratorWebSocketHostedService(IntegratorWebSocketClient client, ILogger<IntegratorWebSocketHostedService> logger)
    {
        _client = client;
        _logger = logger;
    }

    public override async Task StartAsync(CancellationToken cancellationToken)
    {
        // The loop runs on a discarded task, so StartAsync returns before any settings load or
        // connection attempt finishes.
        _ = Task.Run(async () =>
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    var settingsLoaded = await _client.LoadSettingsAsync();
                    if (!settingsLoaded)
                    {
                        await Task.Delay(ReconnectIntervalMs, cancellationToken);
                        continue;
                    }

                    _logger.LogInformation("Starting Qrchik WebSocket HostedService");
                    await _client.StartAsync(cancellationToken);
                    // The loop ends after the first start call that returns without throwing;
                    // nothing here restarts the client later.
                    break;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Failed to start Qrchik WebSocket client, retrying in {Interval}ms", ReconnectIntervalMs);
                    await Task.Delay(ReconnectIntervalMs, cancellationToken);
                }
            }
        }, cancellationToken);
    }

    public override async Task StopAsync(CancellationToken cancellationToken)
    {
        _logger.LogInformation("Stopping Qrchik WebSocket HostedService");
        await _client.StopAsync(cancellationToken);
    }
}
