/*
 * Checks a remote panel service for the newest client updater patch and downloads it to local
 * storage. Both public methods read the unique server key first and fail with an exception when it
 * is missing. They then ask GetLastPatch for the latest "client_updater" patch over the named
 * HttpClient. EnsureLatestUpdaterDownloadedAsync reuses a copy already on disk, or streams the
 * file into the storage path, and records that version as the latest.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using TelviDor.Shared.Models;
using TelviDor.Shared.Services;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace TelviDor.WebApi.Services
{
    public class PanelUpdaterSyncService : IPanelUpdaterSyncService
    {
        /// <summary>
        /// Static, so every instance shares one gate and only one download runs at a time across
        /// the process.
        /// </summary>
        private static readonly SemaphoreSlim _slim = new SemaphoreSlim(1, 1);
        private readonly HttpClient _client;
        private readonly IRegEditValueProvider _regEditValueProvider;
        private readonly IUpdaterStorageService _storage;
        private readonly ILogger<PanelUpdaterSyncService> _logger;


        public PanelUpdaterSyncService(IRegEditValueProvider regEditValueProvider,
            IHttpClientFactory httpClientFactory,
            IUpdaterStorageService storage,
            ILogger<PanelUpdaterSyncService> logger)
        {
            _client = httpClientFactory.CreateClient("Panel.Evnovik");
            _regEditValueProvider = regEditValueProvider;
            _storage = storage;
            _logger = logger;
        }

        public async Task<bool> IsNewVersionAvailable(string version)
        {
            var key = _regEditValueProvider.GetUniqueServerKeyValue()
                    ?? throw new ArgumentNullException("Server key not found");
            var lastPatch = await GetLastPatch(key);
            if (lastPatch == null)
            {
                return false;
            }

            // Plain string comparison: any difference from the current version counts as a new
            // version, and a failed lookup counts as none.
            return lastPatch.PatchVersion != version;
        }

        public async Task<UpdaterInfo> EnsureLatestUpdaterDownloadedAsync()
        {
            var key = _regEditValueProvider.GetUniqueServerKeyValue()
                      ?? throw new ArgumentNullException("Server key not found");
            try
            {
                await _slim.WaitAsync();
                var patch = await GetLastPatch(key);
                if (patch == null)
                {
                    return null;
                }

                var version = patch.PatchVersion;
                // An already stored updater is not downloaded again, but its version is still
                // recorded as the latest.
                if (_storage.UpdaterExists(version))
                {
                    _storage.SaveLatestVersion(version);
                    return new UpdaterInfo { Version = version, UrlForClient = _storage.GetClientRelativeUrl(version) };
                }

                var exePath = _storage.GetUpdaterExePath(version);
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(exePath)!);
                // ResponseHeadersRead lets the body stream straight into the file instead of being
                // buffered in memory first.
                using var response = await _client.GetAsync(patch.FileUrl, HttpCompletionOption.ResponseHeadersRead);
                response.EnsureSuccessStatusCode();
                await using (var fs = System.IO.File.Create(exePath))
                {
                    await response.Content.CopyToAsync(fs);
                }
                // The latest version is recorded only after the file has been fully written.
                _storage.SaveLatestVersion(version);
                _logger.LogInformation("Downloaded new updater version {Version} to {Path}", version, exePath);

                return new UpdaterInfo { Version = version, UrlForClient = _storage.GetClientRelativeUrl(version) };
            }
            catch (Exception e)
            {
                // Every failure is logged and turned into null, so callers cannot tell a failed
                // download from having no patch.
                _logger.LogError(e, "Error while download client updater");
                return null;
            }
            finally
            {
                // Runs on every path, including the early null return.
                _slim.Release();
            }
        }

        private async Task<Patch> GetLastPatch(string key)
        {
            var patchType = "client_updater";
            var url = "software/last-patch/?patch_type=" + patchType + "&key=" + key;
            var response = await _client.GetAsync(url);
            // Any non-success status becomes null rather than an exception.
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            var patchJsonModel = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<Patch>(patchJsonModel);
        }
    }
}
