/*
 * Fetches the worker list from the "worker/external" endpoint through the HttpClient named
 * "DorroRa" and deserializes the JSON body into worker DTOs. Any exception during the request,
 * read or parse is swallowed, so callers cannot tell a failure from an empty list.
 */
namespace TelviDor.WebApi.Services.Http
{
    using TelviDor.Shared.DTO;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Threading.Tasks;

    public class DorroRaWorkerApiService : IDorroRaWorkerApiService
    {
        HttpClient _client;
        public DorroRaWorkerApiService(IHttpClientFactory httpClientFactory)
        {
            _client = httpClientFactory.CreateClient("DorroRa");
        }

        public async Task<IEnumerable<WorkerApiDto>> GetDorroRaWorkers()
        {
            try
            {
                var requestUri = "worker/external";

                // The status code is not checked. An error body is parsed like any other, and if
                // it is not a worker array the deserializer throws and the catch returns an empty
                // list.
                var response = await _client.GetAsync(requestUri);

                var jsonResult = await response.Content.ReadAsStringAsync();

                var result = JsonConvert.DeserializeObject<IEnumerable<WorkerApiDto>>(jsonResult);

                return result;
            }
            catch (Exception)
            {
                return Enumerable.Empty<WorkerApiDto> ();
            }
        }
    }
}
