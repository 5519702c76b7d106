/*
 * Pushes stop-list changes to the synchronization API, mapping each change to a StopListChangedDto
 * field by field. It reports success as a bool rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Models;
using TelviDor.Synchronization.Api.Contracts;
using TelviDor.Synchronization.Api.Contracts.Models;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.Services;

public class StopListSyncService : IStopListSyncService
{
    private readonly ISynchronizationApiClient _synchronizationApiClient;
    private readonly ILogger<StopListSyncService> _logger;

    public StopListSyncService(ISynchronizationApiClient synchronizationApiClient, ILogger<StopListSyncService> logger)
    {
        _synchronizationApiClient = synchronizationApiClient;
        _logger = logger;
    }

    public async Task<bool> SendChangesAsync(IEnumerable<StopListChange> changes)
    {
        try
        {
            // The Select is deferred, so the DTOs are built only as the client enumerates them.
            var response = await _synchronizationApiClient.UpdateStopList(changes.Select(t =>
                new StopListChangedDto
                {
                    IsUnlimited = t.IsUnlimited,
                    ProductId = t.ProductId,
                    Quantity = t.Quantity,
                    Timestamp = t.Timestamp
                }));

            // Only a response with Success true counts as sent; a failed response is logged
            // together with its Error.
            if (response is {Success: true})
                return true;

            _logger.LogWarning("Failed to send stoplist: {Status}", response.Error);
            return false;
        }
        catch (Exception ex)
        {
            // Exceptions from the call are logged and turned into false, so callers must check the
            // result to detect a failed send.
            _logger.LogError(ex, "Exception sending stoplist");
            return false;
        }
    }
}
