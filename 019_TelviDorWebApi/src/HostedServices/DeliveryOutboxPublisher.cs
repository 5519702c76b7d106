/*
 * Repeatedly sends delivery-aggregator events not yet marked accepted to the synchronization API
 * as an "Accepted" status transition, and flags each one the API confirms. Each pass opens a fresh
 * async scope to resolve the event store and API client, walks the unflagged entries, and sets
 * Accepted on the stored value so later passes skip it. Failures leave entries unflagged, so they
 * are retried on a later pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using TelviDor.Synchronization.Api.Contracts;
using TelviDor.WebApi.Stores;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.HostedServices;

public class DeliveryOutboxPublisher : BackgroundService
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly ILogger<DeliveryOutboxPublisher> _logger;

    public DeliveryOutboxPublisher(
        IServiceScopeFactory scopeFactory,
        ILogger<DeliveryOutboxPublisher> logger)
    {
        _scopeFactory = scopeFactory;
        _logger = logger;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        _logger.LogInformation("DeliveryOutboxPublisher started");

        while (!stoppingToken.IsCancellationRequested)
        {
            await PublishAsync(stoppingToken);
        }
    }

    /// <summary>
    /// Runs until cancellation. If a pass throws partway, the entries after the failing one are
    /// left for the next pass.
    /// </summary>
    private async Task PublishAsync(CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            await using var scope = _scopeFactory.CreateAsyncScope();

            var store = scope.ServiceProvider
                             .GetRequiredService<DeliveryAggregatorEventStore>();
            var client = scope.ServiceProvider
                              .GetRequiredService<ISynchronizationApiClient>();

            try
            {
                // Despite the name, this selects entries whose Accepted flag is still false; the
                // foreach below enumerates the query lazily.
                var acceptedResults =store.Events.Where(t => !t.Value.Accepted);

                foreach (var entry in acceptedResults)
                {
                    var m = entry.Value;

                    var response = await client.DeliveryAggregatorStatupUpdated(
                        m.OnlineOrderId,new OrderStatusTransitionDto
                        {
                            Status = "Accepted",
                            Metadata = new Dictionary<string, object>
                            {["orderNumber"] = m.OrderNumber,
                                ["event"] = m.EventType.ToString()
                            }
                        });

                    if (response != null && response.Success)
                    {
                        // Mutates the stored object in place; a null or unsuccessful response
                        // leaves the flag false, so the entry is retried.
                        entry.Value.Accepted = true;
                    }
                }
            }
            catch (HttpRequestException) {
                _logger.LogError("Сервер не отвечает (таймаут)");
                // Added to the 5-second wait below, a failed request spaces passes 20 seconds
                // apart.
                await Task.Delay(TimeSpan.FromSeconds(15),ct);
            }
            catch (TaskCanceledException)
            {
                _logger.LogError("Сервер долго не отвечает (возможен таймаут)");
                await Task.Delay(TimeSpan.FromSeconds(15),ct);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Что то пошло не так при попытке оповестить что заказ был принят точкой");
            }
            await Task.Delay(5000, ct);
        }
    }
}
