/*
 * Fetches the worker list from the synchronization server over HTTP and turns the JSON body into
 * WorkerApiDto objects.
 */
using TelviDor.Shared.DTO;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.Synchronization
{
    public class LocalWorkerSynchronizationService : ILocalWorkerSynchronizationService
    {
        private readonly HttpClient _client;

        public LocalWorkerSynchronizationService(IHttpClientFactory httpClientFactory)
        {
            // A named client is used, so the relative path in GetWorkers resolves against whatever
            // base address is configured for this name.
            _client = httpClientFactory.CreateClient("TelvidorSynchronization");
        }

        public async Task<IEnumerable<WorkerApiDto>> GetWorkers()
        {
            var url = $"worker/all-dto/";
            var response = await _client.GetAsync(url);

            var content = await response.Content.ReadAsStringAsync();
            // The whole body is read as a string first; a JSON body of null yields null here.
            return JsonConvert.DeserializeObject<IEnumerable<WorkerApiDto>>(content);
        }
    }
}
