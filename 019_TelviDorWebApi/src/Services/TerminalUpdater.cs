/*
 * Fetches the newest client patch through a named HTTP client, keeps one downloaded zip per
 * version in update storage, and asks connected terminals over SignalR to install it.
 * EnsureLastPatchDownloadedAsync gets the server key from IRegEditValueProvider and passes it to
 * GetLastPatch. It then either reuses a stored zip or streams a fresh download, and returns its
 * path and client URL. RequestUpdateForTerminalsAsync calls it first, then flags and notifies
 * terminals that have a connection id. NotifyPanelTerminalUpdated posts a terminal id and patch id
 * back through the same client.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.WebApi.Hubs;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Services;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Net.Http;
using System.Text;

namespace TelviDor.WebApi.Services
{
    public class TerminalUpdater : ITerminalUpdater
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IHubContext<CommonHub> _hubContext;
        private readonly IRegEditValueProvider _regEditValueProvider;
        private readonly ILogger<TerminalUpdater> _logger;
        /// <summary>
        /// Routes used with this client are relative, so they resolve against the named client's
        /// configured base address.
        /// </summary>
        private readonly HttpClient _client;

        private readonly IUpdateStorageService _storage;

        public TerminalUpdater(
            TelviDorDbContext dbContext,
            IHubContext<CommonHub> hubContext,
            IHttpClientFactory httpClientFactory,
            IRegEditValueProvider regEditValueProvider,
            IUpdateStorageService storage,
             ILogger<TerminalUpdater> logger)
        {
            _dbContext = dbContext;
            _hubContext = hubContext;
            _regEditValueProvider = regEditValueProvider;
            _logger = logger;
            _client = httpClientFactory.CreateClient("Panel.Evnovik");
            _storage = storage;
        }


        /// <summary>
        /// Static, so it is shared by every instance; a count of one lets only one call check and
        /// download at a time, so two requests never write the same zip file at once.
        /// </summary>
        private static readonly SemaphoreSlim _slim = new SemaphoreSlim(1, 1);
        public async Task<ServerPatchInfo?> EnsureLastPatchDownloadedAsync()
        {
            await _slim.WaitAsync();
            try
            {
                // The ArgumentNullException gets the message text as its parameter name; the catch
                // below logs it and rethrows.
                var serverKey = _regEditValueProvider.GetUniqueServerKeyValue()
                          ?? throw new ArgumentNullException("Server key not found");

                var patch = await GetLastPatch(serverKey);
                // Only a client patch is treated as the terminal patch; any other software, or a
                // failed fetch, yields null.
                if (patch is null || patch.Software != Software.Client)
                    return null;

                var newVersion = patch.PatchVersion;

                // 1) Если на сервере уже есть этот патч — просто вернуть инфо
                if (_storage.PatchExists(newVersion))
                {
                    _logger.LogInformation("Patch {Version} for terminal already downloaded", newVersion);

                    return new ServerPatchInfo
                    {
                        Version = newVersion,
                        ZipPath = _storage.GetTerminalZipPath(newVersion),
                        UrlForClient = $"/files/updates/{newVersion}/update.zip",
                        PatchId = patch.Id
                    };
                }

                // 2) Скачиваем из алипоста
                var zipPath = _storage.GetTerminalZipPath(newVersion);
                // File.Create fails when the folder is missing, so the version subfolder is
                // created first; this is a no-op if it already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(zipPath)!);

                // ResponseHeadersRead returns once the headers arrive, so the zip body streams
                // straight to disk and is never held whole in memory.
                using (var response = await _client.GetAsync(patch.FileUrl, HttpCompletionOption.ResponseHeadersRead))
                {
                    // A non-success status throws here, before File.Create runs, so no zip file is
                    // created for a failed request.
                    response.EnsureSuccessStatusCode();

                    await using var fs = File.Create(zipPath);
                    await response.Content.CopyToAsync(fs);
                }

                // The version marker is written only after the copy has finished.
                _storage.SaveVersionInfo(newVersion);

                _logger.LogInformation("Downloaded patch {Version} for terminal to {Path}", newVersion, zipPath);

                return new ServerPatchInfo
                {
                    Version = newVersion,
                    ZipPath = zipPath,
                    UrlForClient = $"/files/updates/{newVersion}/update.zip",
                    PatchId = patch.Id
                };
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Ошибка при скачивании обновления для терминала");
                // The bare throw keeps the original stack trace, and the finally block still runs
                // afterwards.
                throw;
            }
            finally
            {
                // The release sits in finally so that a failed fetch or download cannot block
                // later callers forever.
                _slim.Release();
            }
        }

        /// <summary>
        /// Exceptions from the POST are logged and swallowed, so callers never see a failure from
        /// this method.
        /// </summary>
        public async Task NotifyPanelTerminalUpdated(string evnovikId, int patchId)
        {
            var requestUrl = "organization/update-version/";

            // For example, evnovikId "t1" and patchId 7 serialize to
            // {"evnovikId":"t1","patchId":7}.
            var jsonContent =
               JsonConvert.SerializeObject(new Dictionary<string, object>
               {
                    {"evnovikId", evnovikId },
                    {"patchId", patchId }
               });

            var dataWrapper = new StringContent(jsonContent, Encoding.UTF8, "application/json");

            try
            {
                var response = await _client.PostAsync(requestUrl, dataWrapper);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Что то пошло не так при попытки сообщить о обновлении клиента panel.evnovik");
            }
        }

        /// <summary>
        /// Throws InvalidOperationException when EnsureLastPatchDownloadedAsync returns null, which
        /// happens for a failed fetch or a patch that is not for the client.
        /// </summary>
        public async Task RequestUpdateForTerminalsAsync()
        {
            var patchInfo = await EnsureLastPatchDownloadedAsync() ?? throw new InvalidOperationException("No patch available");

            // Only terminals with a non-blank ConnectionId are selected, because the hub message
            // can reach only those connections.
            var terminals = await _dbContext.Terminals.Where(t => !string.IsNullOrWhiteSpace(t.ConnectionId)).ToListAsync();
            foreach (var t in terminals)
            {
                t.UpdateStage = Domain.Entities.TerminalUpdateStage.Requested;
                t.LastUpdateRequestedAt = DateTime.Now;
            }

            await _hubContext.Clients
                .Clients(terminals.Select(t => t.ConnectionId!))
                .SendAsync("UPDATE_REQUESTED", new UpdateRequestDto
                {
                    Version = patchInfo.Version,
                    Url = patchInfo.UrlForClient,
                    PatchId = patchInfo.PatchId
                });

            // The changes are saved after the hub send, so if SendAsync throws, the Requested
            // stage and timestamps are not persisted.
            await _dbContext.SaveChangesAsync();
        }


        /// <summary>
        /// Returns null on any non-success status; a body of JSON null also deserializes to null.
        /// </summary>
        private async Task<Patch?> GetLastPatch(string key)
        {
            var type = "client";
            var route = $"software/last-patch/?patch_type={type}&key={key}";

            var result = await _client.GetAsync(route);

            if (!result.IsSuccessStatusCode)
                return null;

            var content = await result.Content.ReadAsStringAsync();

            var patch = JsonConvert.DeserializeObject<Patch>(content);

            return patch;
        }
    }
}
