/*
 * PullAsync fetches one settings record through the synchronization client and upserts it onto the
 * first local QrchikSettings row, creating that row when the table is empty. Fetch, copy and save
 * happen in one try block, so an exception at any step becomes a logged warning and false.
 */
using System;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Synchronization.Api.Contracts;
using TelviDor.Synchronization.Api.Contracts.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.Services.Qrchik;

/// <summary>
/// Pulls Qrchik gateway settings from the cloud into the local
/// DbContext.QrchikSettings table (single-row, overwrite semantics).
/// If the cloud returns nothing or the call fails, keeps the
/// existing local values and returns false.
/// </summary>
public class QrchikSettingPuller
{
    private readonly TelviDorDbContext _dbContext;
    private readonly ISynchronizationApiClient _synchronizationApiClient;
    private readonly ILogger<QrchikSettingPuller> _logger;

    public QrchikSettingPuller(
        TelviDorDbContext dbContext,
        ISynchronizationApiClient synchronizationApiClient,
        ILogger<QrchikSettingPuller> logger)
    {
        _dbContext = dbContext;
        _synchronizationApiClient = synchronizationApiClient;
        _logger = logger;
    }

    public async Task<bool> PullAsync()
    {
        try
        {
            QrchikSettingSyncDto? remote = await _synchronizationApiClient.GetQrchikSetting();
            // A null response is not treated as an error: it returns false without logging and
            // without touching the table.
            if (remote is null)
                return false;

            // With no ordering, this takes whichever row the database returns first, so the upsert
            // relies on the table holding at most one row.
            var local = await _dbContext.QrchikSettings.FirstOrDefaultAsync();
            if (local is null)
            {
                local = new QrchikSetting();
                _dbContext.QrchikSettings.Add(local);
            }

            local.IsActive = remote.IsActive;
            local.HostUrl = remote.HostUrl;
            // The remote ApiKey goes into the local Token column; WebSocketUrl is not copied, so
            // its local value stays unchanged.
            local.Token = remote.ApiKey;
            local.OrgId = remote.OrgId;
            local.PrechequeTimeout = remote.PrechequeTimeout;

            await _dbContext.SaveChangesAsync();
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to pull Qrchik settings from cloud");
            return false;
        }
    }
}
