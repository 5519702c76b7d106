/*
 * Calls the server's worker endpoints: login by code, create, update, and lists of all workers,
 * couriers and external workers. Writes send the DTO as a JSON body and deserialize the reply into
 * a Result, while reads pass the target type to the inherited client's GetAsync. The write paths
 * handle errors differently: login turns an HTTP 500 into a failure Result, update turns an
 * unparseable body into a failure Result, and create does neither.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using Newtonsoft.Json;
using TelviDor.API.Interfaces;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;

namespace TelviDor.API.Services
{
    public class WorkerApiService : GenericItemApiService<Worker>, IWorkerApiService
    {
        /// <summary>
        /// BaseUrl is not set here, so the update and create URLs depend on the value
        /// GenericItemApiService gives it.
        /// </summary>
        public WorkerApiService(TelviDorHttpClient httpClient) : base(httpClient)
        {
        }

        public async Task<Result<AuthWorkerDto>> FindWorkerByCode(LoginRequestDto loginRequestDto)
        {
            var url = "worker/login";

            var stringContent = new StringContent(JsonConvert.SerializeObject(loginRequestDto), Encoding.UTF8, "application/json");

            var response = await _client.PostAsync(url, stringContent);

            // A 500 reply becomes a failure carrying Constants.SomethingWentWrong without its body
            // being read. Any other status, including 4xx, has its body deserialized as
            // Result<AuthWorkerDto>.
            if (response.StatusCode == HttpStatusCode.InternalServerError)
            {
                return Result<AuthWorkerDto>.CreateFail(Constants.SomethingWentWrong);
            }
            return JsonConvert.DeserializeObject<Result<AuthWorkerDto>>(await response.Content.ReadAsStringAsync());
        }

        public async Task<Result> UpdateWorker(WorkerDto worker)
        {
            // CreateWorker uses the same URL; the two differ only in that this one uses PUT and
            // that one uses POST.
            var url = $"{BaseUrl}/";

            var stringContent = new StringContent(JsonConvert.SerializeObject(worker), Encoding.UTF8, "application/json");

            var response = await _client.PutAsync(url, stringContent);

            // Only deserialization is guarded. If the body cannot be parsed, the caller gets a
            // failure with Constants.SomethingWentWrong instead of an exception.
            try
            {
                var test = JsonConvert.DeserializeObject<Result>(await response.Content.ReadAsStringAsync());
                return test;
            }
            catch (Exception)
            {
                return Result.CreateFail(Constants.SomethingWentWrong);
            }

        }

        public async Task<Result> CreateWorker(WorkerDto worker)
        {
            var url = $"{BaseUrl}/";

            var stringContent = new StringContent(JsonConvert.SerializeObject(worker), Encoding.UTF8, "application/json");

            var response = await _client.PostAsync(url, stringContent);

            return JsonConvert.DeserializeObject<Result>(await response.Content.ReadAsStringAsync());
        }

        public async Task<IEnumerable<Worker>> GetAllWorkers()
        {
            // A literal path, not built from BaseUrl like the update and create URLs.
            var url = "worker/all";

            var result = await _client.GetAsync<IEnumerable<Worker>>(url);

            return result;
        }
        public async Task<IEnumerable<WorkerApiDto>> GetExternalWorkers()
        {
            var url = "worker/external";
            return await _client.GetAsync<IEnumerable<WorkerApiDto>>(url);
        }

        public async Task<IEnumerable<CourierDto>> GetAllCouriers()
        {
            var url = "worker/couriers";

            var result = await _client.GetAsync<IEnumerable<CourierDto>>(url);

            return result;
        }
    }
}
