/*
 * Asks the update server for the latest critical server patch, using the "UpdaterServer" named
 * HttpClient and a key read from the registry value provider. GetCriticalPatch wraps MakeRequest,
 * logs any exception as a warning and then returns an empty CriticalPatch. A caller can only tell
 * whether a patch exists by reading HasPatch.
 */
using TelviDor.Shared.Models;
using TelviDor.Shared.Services;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.Http
{
    public class TelvidorUpdateService : ITelvidorUpdateService
    {
        private readonly ILogger<TelvidorUpdateService> _logger;

        private readonly IRegEditValueProvider _regEditValueProvider;

        private HttpClient _client;

        public TelvidorUpdateService(IHttpClientFactory httpClientFactory, ILogger<TelvidorUpdateService> logger, IRegEditValueProvider regEditValueProvider)
        {
            // The client is created once and kept for the whole life of this instance.
            _client = httpClientFactory.CreateClient("UpdaterServer");
            _logger = logger;
            _regEditValueProvider = regEditValueProvider;
        }

        public async Task<CriticalPatch> GetCriticalPatch()
        {
            try
            {
                var result = await MakeRequest();
                return result;
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex.ToString());
            }

            return new CriticalPatch();
        }

        private async Task<CriticalPatch> MakeRequest()
        {
            var key = _regEditValueProvider.GetUniqueServerKeyValue();

            // The query asks only for critical patches of type server, filtered by this server's
            // key.
            var path = $"/software/last-patch/?patch_type=server&key={key}&is_critical=1";

            HttpResponseMessage response = await _client.GetAsync(path);
            // A 404 means there is no patch, not an error. Other non-success codes throw and are
            // reported as "no patch" by the caller.
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                return new CriticalPatch();
            }
            response.EnsureSuccessStatusCode();

            var content = await response.Content.ReadAsStringAsync();
            // If the body is the JSON literal null, the deserialized patch is null and HasPatch
            // comes out false.
            Patch patch = JsonConvert.DeserializeObject<Patch>(content);

            return new CriticalPatch { Patch = patch };
        }
    }

    public class CriticalPatch
    {
        /// <summary>
        /// HasPatch is computed on every read, so setting Patch to null later also clears it.
        /// </summary>
        public bool HasPatch { get => Patch != null; }
        public Patch Patch { get; set; }
    }
}
