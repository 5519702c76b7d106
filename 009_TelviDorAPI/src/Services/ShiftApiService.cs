/*
 * Calls the server's shift endpoints for the global shift, worker shifts, overall reports and
 * Z-reports. Write calls (POST and PUT) serialize their argument with Newtonsoft.Json into a UTF-8
 * JSON body, or send an empty JSON body when the path alone names the action. They then
 * deserialize the reply body into the declared return type. Read calls pass the target type to the
 * client's generic GetAsync. The only state is the client reference taken in the constructor, and
 * nothing here enforces an order between calls.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Request;
using TelviDor.Shared.Responses;

namespace TelviDor.API.Services
{
    /// <summary>
    /// Client for the shift endpoints. Each call goes through the shared TelviDorHttpClient, and
    /// relative URLs are resolved against its base address.
    /// </summary>
    public class ShiftApiService : IShiftApiService
    {
        private readonly TelviDorHttpClient _client;


        public ShiftApiService(TelviDorHttpClient client)
        {
            _client = client;
        }

        public async Task<Result<Shift>> CreateGlobalShift(CreateShiftModel createShiftModel)
        {
            // The reply body is deserialized into Result<Shift> whatever the HTTP status is, so
            // success or failure is read from the Result itself.
            var stringContent = new StringContent(JsonConvert.SerializeObject(createShiftModel), Encoding.UTF8, "application/json");
            var response = await _client.PostAsync("shift", stringContent);
            return JsonConvert.DeserializeObject<Result<Shift>>(await response.Content.ReadAsStringAsync());
        }

        public async Task<Result<Shift>> CloseGlobalShift()
        {
            var url = $"shift/close";
            // An empty string labelled as application/json: the close request carries no data, and
            // the path says what to do.
            var httpContent = new StringContent("", Encoding.UTF8, "application/json");
            var response = await _client.PutAsync(url, httpContent);
            // Only deserialization is guarded. An exception from PutAsync itself still reaches the
            // caller, while a body that cannot be parsed yields a new Result<Shift> holding
            // default values.
            try
            {
                return JsonConvert.DeserializeObject<Result<Shift>>(await response.Content.ReadAsStringAsync());
            }
            catch (Exception)
            {
                return new Result<Shift>();
            }
        }

        public async Task<Shift> GetCurrentGlobalShift()
        {
            var url = "shift/current";
            var result = await _client.GetAsync<Shift>(url);
            return result;
        }

        public async Task<Result<CloseShiftDto>> CloseWorkerShift(WorkerShiftRequest workerShiftRequest)
        {
            // The same WorkerShiftRequest type also opens a worker shift; opening uses POST to
            // "shift/open", and closing uses PUT here.
            var url = "shift/close/worker";
            var stringContent = new StringContent(JsonConvert.SerializeObject(workerShiftRequest), Encoding.UTF8, "application/json");
            var response = await _client.PutAsync(url, stringContent);
            return JsonConvert.DeserializeObject<Result<CloseShiftDto>>(await response.Content.ReadAsStringAsync());
        }

        public async Task<ShiftOverallResponse> GenerateOverallGlobalShfit(int id)
        {
            // For id 7 this builds "shift/overall/7".
            var url = $"shift/overall/{id}";
            var result = await _client.GetAsync<ShiftOverallResponse>(url);
            return result;
        }

        public Task<Result<ShiftOverallResponse>> GenerateOverallWorkerShfit(int id)
        {
            return _client.GetAsync<Result<ShiftOverallResponse>>($"shift/overall/worker/{id}");
        }

        public Task<Result<ActiveShiftExDto>> GetAppropriateShift(bool checkVCR)
        {
            // Interpolation formats the bool as "True" or "False", so true gives
            // "shift/appropriate2?checkVCR=True".
            return _client.GetAsync<Result<ActiveShiftExDto>>($"shift/appropriate2?checkVCR={checkVCR}");
        }

        public async Task<ActiveShiftDto> GetCurrentWorkerShift()
        {
            var url = "shift/current/worker";
            var result = await _client.GetAsync<ActiveShiftDto>(url);
            return result;
        }

        public Task<Result<ShiftOverallResponse>> GenerateDetailedOverallWorkerShift(int id)
        {
            // Uses the overall worker path plus "/detailed"; for id 7 the path is
            // "shift/overall/worker/7/detailed".
            return _client.GetAsync<Result<ShiftOverallResponse>>($"shift/overall/worker/{id}/detailed");
        }

        public async Task<Result<ActiveShiftExDto>> OpenWorkerShift(WorkerShiftRequest workerShiftRequest)
        {
            var url = "shift/open";
            var stringContent = new StringContent(JsonConvert.SerializeObject(workerShiftRequest), Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(url, stringContent);
            return JsonConvert.DeserializeObject<Result<ActiveShiftExDto>>(await response.Content.ReadAsStringAsync());
        }

        public async Task<Result> OpenZReport()
        {
            var url = "shift/open/ZReport";
            // A PUT with an empty JSON body; the reply is read as a non-generic Result.
            var httpContent = new StringContent("", Encoding.UTF8, "application/json");
            var response = await _client.PutAsync(url, httpContent);
            return JsonConvert.DeserializeObject<Result>(await response.Content.ReadAsStringAsync());
        }

        public async Task<Result<ZReportInfoDto>> CloseZReport()
        {
            // The same empty-body PUT as opening, but the reply carries ZReportInfoDto data.
            var url = "shift/close/ZReport";
            var httpContent = new StringContent("", Encoding.UTF8, "application/json");
            var response = await _client.PutAsync(url, httpContent);
            return JsonConvert.DeserializeObject<Result<ZReportInfoDto>>(await response.Content.ReadAsStringAsync());
        }

        public Task<Result<ZReportInfoDto>> GetCurrentZReportInfo(int shiftId)
        {
            // For shiftId 12 the path is "shift/12/ZReport/current".
            return _client.GetAsync<Result<ZReportInfoDto>>($"shift/{shiftId}/ZReport/current");
        }
        public Task<Result> IsCurrentShiftValidForClosing()
        {
            return _client.GetAsync<Result>("shift/current/validate");
        }

        public async Task<Result> ConfigureFiskalShift(int shiftId)
        {
            // Unlike opening and closing the Z-report, configuring it is a POST, with an empty
            // JSON body, to a path scoped by shift id; for example, "shift/12/ZReport/configure".
            var url = $"shift/{shiftId}/ZReport/configure";
            var httpContent = new StringContent("", Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(url, httpContent);
            return JsonConvert.DeserializeObject<Result>(await response.Content.ReadAsStringAsync());
        }
    }
}
