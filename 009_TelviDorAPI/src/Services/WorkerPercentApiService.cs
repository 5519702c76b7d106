/*
 * Implements the worker percentage calls over the shared TelviDorHttpClient. The setting is read
 * with GET and written with PUT at the same route, the write sending it as UTF-8 JSON. A worker's
 * progress is read by id through the typed GetAsync.
 */
namespace TelviDor.API.Services
{
    using TelviDor.API.Interfaces;
    using TelviDor.Domain.Entities;
    using TelviDor.Shared.Responses;
    using TelviDor.Shared.DTO;
    using Newtonsoft.Json;
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;

    public class WorkerPercentApiService : IWorkerPercentApiService
    {
        private readonly TelviDorHttpClient _client;

        public WorkerPercentApiService(TelviDorHttpClient client)
        {
            _client = client;
        }

        public async Task<bool> UpdateSetting(WorkerPercentSetting workerPercentSetting)
        {
            var uri = "workerPercentage/setting";
            var content = new StringContent(JsonConvert.SerializeObject(workerPercentSetting), Encoding.UTF8, "application/json");
            var response = await _client.PutAsync(uri, content);
            // Any 2xx status counts as success, unlike the 200-only checks in the user card
            // writes.
            return response.IsSuccessStatusCode;
        }

        public async Task<WorkerPercentSetting> GetSetting()
        {
            var uri = "workerPercentage/setting";
            return await _client.GetAsync<WorkerPercentSetting>(uri);
        }

        public async Task<Result<WorkerOrderProgress>> GetProgress(int workerId)
        {
            var uri = $"workerPercentage/progress/{workerId}";
            // The worker id sits in the path, so worker 4 reads workerPercentage/progress/4; the
            // Result envelope is returned exactly as the typed read deserializes it.
            return await _client.GetAsync<Result<WorkerOrderProgress>>(uri);
        }
    }
}
