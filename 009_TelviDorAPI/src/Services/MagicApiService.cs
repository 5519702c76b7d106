/*
 * Wraps the server's "magic" routes for activation state, the activation key, initial sync,
 * websocket restart and sync type, each through the shared TelviDorHttpClient. Reads use its typed
 * GetAsync. The action calls use POST or GET and return nothing, the success status, or a Result
 * read from the body.
 */
using TelviDor.API.Interfaces;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelviDor.API.Services
{
    public class MagicApiService : IMagicApiService
    {
        private readonly TelviDorHttpClient _client;

        public MagicApiService(TelviDorHttpClient client)
        {
            _client = client;
        }

        public async Task<ServerActivationDto> GetServerActivationDto()
        {
            string url = "magic/server-state";
            return await _client.GetAsync<ServerActivationDto>(url);

        }

        public async Task<Result<ServerActivationDtoEx>> CheckServerActivationKey()
        {
             string url = "magic/recheck-key";
            return await _client.GetAsync<Result<ServerActivationDtoEx>>(url);
        }

        /// <summary>
        /// The key arrives wrapped in a MagicKey object, declared beside
        /// IngredientWriteoffApiService, and only its Key string is passed on.
        /// </summary>
        public async Task<string> GetServerActivationKey()
        {
            string url = "magic/server-key";
            var response = await _client.GetAsync<MagicKey>(url);
            return response.Key;
        }

        /// <summary>
        /// The empty StringContent gets no JSON media type, so it goes out as text/plain. The
        /// response is awaited but is neither checked nor returned.
        /// </summary>
        public async Task StartSync()
        {
            string url = "magic/initial-sync";
            await _client.PostAsync(url, new StringContent(""));
        }

        /// <summary>
        /// Uses the untyped GetAsync, so only the HTTP status is reported: any 2xx code gives true.
        /// </summary>
        public async Task<bool> RestartWebsocket()
        {
            string url = "magic/restart-ws";
            var response = await _client.GetAsync(url);
            return response.IsSuccessStatusCode;
        }

        public async Task<Result> ChangeSynchronizationType(ChangeSyncTypeDto changeSyncTypeDto)
        {
            string url = "magic/type";
            var data = new StringContent(JsonConvert.SerializeObject(changeSyncTypeDto), Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(url, data);
            return JsonConvert.DeserializeObject<Result>(await response.Content.ReadAsStringAsync());
        }
    }
}
