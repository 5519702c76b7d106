/*
 * Manages stock movements through CallCenterHttpClient: create, read one, list a page, fetch a
 * summary report, update and delete. Create returns only the status as a bool. Delete and Update
 * combine the Result parsed from the body with the status code, and the status code always sets
 * IsSuccess. An unreadable or empty body therefore still yields a usable Result.
 */
using TelviDor.API.Interfaces;
using TelviDor.API.Models;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelviDor.API.Services
{
    public class MovementApiService : IMovementApiService
    {
        private readonly CallCenterHttpClient _client;
        public MovementApiService(CallCenterHttpClient client) => _client = client;          

        public async Task<bool> CreateMovement(MovementRequest movementRequest)
        {
            var url = "movements/";
            StringContent content = new StringContent(JsonConvert.SerializeObject(movementRequest), Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(url, content);       
            return response.IsSuccessStatusCode;
        }

        public async Task<Result> DeleteMovement(int id)
        {

            var url = $"movements/{id}";
            var response = await _client.DeleteAsync(url);
            // Starting with an empty Result means a read or parse that throws below still leaves a
            // usable object.
            Result result = new Result();
            try
            {
                var resultString = await response.Content.ReadAsStringAsync();
                result = JsonConvert.DeserializeObject<Result>(resultString);
            }
            catch (Exception)
            {

            }            
            // Deserializing can also return null, so the code falls back to a new Result again.
            // IsSuccess is then overwritten from the status, so a 2xx reply whose body yields no
            // Result still gives IsSuccess true.
            result = result ?? new Result();
            result.IsSuccess = response.IsSuccessStatusCode;
            return result;

        }

        public async Task<MovementResponse> GetFoodPointMovement(int id)
        {
            var url = $"movements/{id}";
            return await _client.GetAsync<MovementResponse>(url);
        }

        public async Task<CallCenterApiParent<IEnumerable<MovementResponse>>> GetFoodPointMovements(DateTime from, DateTime to, int currentPage, int pageSize, int id = 0, int selectedFoodPointId = 0)
        {
            // Results come newest first by created_at. The range spans 00:00:00 on from to
            // 23:59:59 on to; pageSize maps to limit and currentPage maps to page.
            var url = $"movements/?created_range_after={from:yyyy-MM-dd}T00:00:00&created_range_before={to:yyyy-MM-dd}T23:59:59&limit={pageSize}&page={currentPage}&ordering=-created_at";
            // A nonzero id filters by point_report and a nonzero selectedFoodPointId filters by
            // getter_id, while zero leaves either filter off. For example, id 0 and
            // selectedFoodPointId 7 add only &getter_id=7.
            if (id != 0)
            {
                url += $"&point_report={id}";
            }

            if (selectedFoodPointId != 0)
            {
                url += $"&getter_id={selectedFoodPointId}";
            }
            return await _client.GetAsync<CallCenterApiParent<IEnumerable<MovementResponse>>>(url);
        }

        public async Task<MovementReportResponse> GetMovementReport(DateTime from, DateTime to, int selectedFoodPointId = 0)
        {
            var url = $"food_point_movement_report/?start_date={from:yyyy-MM-dd}T00:00:00&end_date={to:yyyy-MM-dd}T23:59:59";
            // Zero sends no food_point_id filter.
            if(selectedFoodPointId != 0)
            {
                url += $"&food_point_id={selectedFoodPointId}";
            }
            return await _client.GetAsync<MovementReportResponse>(url);
        }

        public async Task<Result> UpdateMovement(MovementRequest movementRequest)
        {
            // The movement's Id goes into the path with a trailing slash, and the whole request is
            // also sent as the body.
            string url = $"movements/{movementRequest.Id}/";
            StringContent content = new StringContent(JsonConvert.SerializeObject(movementRequest), Encoding.UTF8, "application/json");
            var response = await _client.PutAsync(url, content);
            Result result = new Result();
            try
            {
                string resultString = await response.Content.ReadAsStringAsync();            
                result = JsonConvert.DeserializeObject<Result>(resultString);
            }
            catch (Exception)
            {

            }            
            result = result ?? new Result();
            result.IsSuccess = response.IsSuccessStatusCode;
            return result;
        }
    }
}
