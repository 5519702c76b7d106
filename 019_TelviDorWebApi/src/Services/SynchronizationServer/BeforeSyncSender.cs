/*
 * Performs one-time pushes of local Id and SyncId pairs to the remote server through the named
 * HTTP client. Each method first reads its own boolean setting and returns at once when it is
 * already true. Otherwise it gathers the rows, posts them, and sets the flag only after a success
 * status, so a failed or thrown request leaves the flag unset and the send is tried again on the
 * next call. When there is nothing to send, the flag is set without any request, so later calls
 * skip the query.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Synchronization.Api.Contracts.Models;
using Telvidor.Application.Contract.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.Services.SynchronizationServer
{
    /// <summary>
    /// Первая синхронизация которая синхронизирует приор ордер сервис итемы
    /// </summary>
    public class BeforeSyncSender : IBeforeSyncSender
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly ILogger<BeforeSyncSender> _logger;
        private readonly ISettingsService _settingsService;

        public BeforeSyncSender(TelviDorDbContext dbContext, IHttpClientFactory httpClientFactory,
            ILogger<BeforeSyncSender> logger, ISettingsService settingsService)
        {
            _dbContext = dbContext;
            _httpClientFactory = httpClientFactory;
            _logger = logger;
            _settingsService = settingsService;
        }

        /// <summary>
        /// Sends the sync service item entities to WebEvnovik
        /// </summary>
        public async Task SendSyncServiceItems()
        {
            var webEvnovikSettings = await _dbContext.WebEvnovikSettingsKV.ToListAsync();

            var isNeedUpdate =
                await _settingsService.GetBoolAsync("SyncedOrderServiceItem");

            if(isNeedUpdate)
            {
                return;
            }

            // Only items with a positive ArticulId are sent, each carrying the Id and SyncId of
            // its intervals; the projection runs in the database query.
            var syncDtos = await _dbContext.OrderServiceItems
                .Where(t => t.ArticulId > 0)
                .Select(x => new ServiceItemSyncDto
                {
                    ArticulId = x.ArticulId,
                    SyncId = x.SyncId,
                    Id = x.Id,
                    ServiceItemIntervals = x.Intervals.Select(i => new ServiceItemIntervalSyncDto { Id = i.Id, SyncId = i.SyncId })
                })
                .ToListAsync();

            if (!syncDtos.Any())
            {
                await _settingsService.SetBoolAsync("SyncedOrderServiceItem", true);
                return;
            }
            var httpClient = _httpClientFactory.CreateClient("WebEvnovik");
            try
            {
                // A non-success status neither throws nor sets the flag; exceptions from the
                // request are logged and swallowed, so the caller continues either way.
                var respons = await httpClient.PostAsJsonAsync("api/v1/OrderServiceItem/update-sync-id", syncDtos);

                if (respons.IsSuccessStatusCode)
                {
                    await _settingsService.SetBoolAsync("SyncedOrderServiceItem", true);
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Что то пошло не так при синхронизации serviceItems");
            }
        }

        /// <summary>
        /// Отправляем тэблсы зал
        /// </summary>
        public async Task SendTablesAndHalls()
        {
            var isNeedUpdate = await _settingsService.GetBoolAsync("SyncedHallsAndTables");

            if(isNeedUpdate)
            {
                return;
            }

            // Halls and tables go out in one request, so a single success flag covers both.
            var halls = await _dbContext.Halls.Select(x => new HallSync { SyncId = x.SyncId, Id = x.Id }).ToListAsync();

            var tableModels = await _dbContext.Tables.Select(x => new TableSync { SyncId = x.SyncId, Id = x.Id }).ToListAsync();

            var dto = new SyncHallsAndTables
            {
                Tables = tableModels,
                Halls = halls,
            };

            // The request is skipped only when both lists are empty; if just one is empty, the
            // other is still sent.
            if(!halls.Any() && !tableModels.Any())
            {
                await _settingsService.SetBoolAsync("SyncedHallsAndTables", true);
                return;
            }
            var httpClient = _httpClientFactory.CreateClient("WebEvnovik");
            try
            {
                var respons = await httpClient.PostAsJsonAsync("api/v1/Hall/update-sync-id", dto);

                if (respons.IsSuccessStatusCode)
                {
                    await _settingsService.SetBoolAsync("SyncedHallsAndTables", true);

                    await _dbContext.SaveChangesAsync();
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Что то пошло не так при синхронизации hall and tables");
            }
        }
    }
}
