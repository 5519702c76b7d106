/*
 * Wraps the synchronization service's movement endpoints in typed async calls over a shared
 * SynchronizationHttpClient. Accept and cancel send a PUT whose JSON body holds only the worker
 * id, then parse the reply body as ResponseResult regardless of the status code. Single and paged
 * reads go through the client's generic GetAsync, which returns the typed result.
 */
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using TelviDor.Synchronization.Api.Contracts.Interfaces;
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.Shared.DTO;
using Newtonsoft.Json;

namespace TelviDor.Synchronization.Api.Services
{
    public class MovementApiService : IMovementApiService
    {
        private readonly SynchronizationHttpClient _client;

        public MovementApiService(SynchronizationHttpClient client)
        {
            _client = client;
        }

        public async Task<ResponseResult> AcceptMovement(int id, int workerId)
        {
            var uri = $"movement/accept/{id}";
            // The anonymous object serializes with the property name as written, so workerId 7
            // gives {"workerId":7}.
            var body = JsonConvert.SerializeObject(new
            {
                workerId = workerId
            });
            var httpContent = new StringContent(body, Encoding.UTF8, "application/json");
            var response = await _client.PutAsync(uri, httpContent);
            // The body is parsed whatever the status code is, and Newtonsoft returns null for an
            // empty body.
            return JsonConvert.DeserializeObject<ResponseResult>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Identical to AcceptMovement except for the cancel path segment.
        /// </summary>
        public async Task<ResponseResult> CancelMovement(int id, int workerId)
        {
            var uri = $"movement/cancel/{id}";
            var body = JsonConvert.SerializeObject(new
            {
                workerId = workerId
            });
            var httpContent = new StringContent(body, Encoding.UTF8, "application/json");
            var response = await _client.PutAsync(uri, httpContent);
            return JsonConvert.DeserializeObject<ResponseResult>(await response.Content.ReadAsStringAsync());
        }

        public async Task<WebMovementDto> GetMovement(int id)
        {
            var uri = $"movement/{id}";
            // Returns a bare WebMovementDto, not one wrapped in a ResponseResult envelope.
            return await _client.GetAsync<WebMovementDto>(uri);
        }

        public async Task<MovementPagedResponseResult> GetMovements(System.DateTime fromDate, System.DateTime toDate, int pageSize, int currentPage)
        {
            // The format strings pin the range to whole days, e.g. fromDate 2021-03-05 14:30
            // becomes "2021/03/05 00:00:00" and toDate becomes "... 23:59:59". The slashes in the
            // custom format come out as written because the invariant culture is used, and the
            // values are not URL-encoded.
            var uri = System.FormattableString.Invariant($"movement/?fromDate={fromDate:yyyy/MM/dd 00:00:00}&toDate={toDate:yyyy/MM/dd 23:59:59}&pageSize={pageSize}&page={currentPage}&myCompany=true");
            return await _client.GetAsync<MovementPagedResponseResult>(uri);
        }
    }
}
