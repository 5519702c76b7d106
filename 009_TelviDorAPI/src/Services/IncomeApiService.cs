/*
 * Client for income records, calling the "income" routes through its own client field instead of
 * the generic base. History is a filtered, paged GET. Capitalization goes to one route, as PUT for
 * an existing income and POST for a new one. Cancel and delete issue the same request.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelviDor.API.Services
{
    public class IncomeApiService : IIncomeApiService
    {
        private readonly TelviDorHttpClient _client;

        public IncomeApiService(TelviDorHttpClient httpClient)
        {
            _client = httpClient;
        }

        public async Task<PaginationWorkerShiftObject<IncomeHistory>> GetIncomeHistory(DateTime from, DateTime to, int currentPage,
            int pageSize, int providerId ,IEnumerable<int> ingredientIdList, string searchingString = null)
        {
            // Both dates are cut to their date part and formatted with the invariant culture, so
            // the separator is "/" whatever the machine's locale.
            var url = $"income/history?" +
                $"from={from.Date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture)}" +
                $"&to={to.Date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture)}" +
                $"&currentPage={currentPage}" +
                $"&pageSize={pageSize}" +
                $"&searchingString={Uri.EscapeDataString(searchingString ?? "")}" +
                $"&providerId={providerId}";

            // Each id becomes its own repeated "i" parameter, so ids 3 and 7 append "&i=3&i=7". An
            // empty list adds none, and a null list throws here.
            foreach (var ingridientId in ingredientIdList)
            {
                url += $"&i={ingridientId}";
            }

            return await _client.GetAsync<PaginationWorkerShiftObject<IncomeHistory>>(url);
        }

        public async Task<IncomeDto> GetIncome(int incomeId)
        {
            var url = $"income/{incomeId}";

            return await _client.GetAsync<IncomeDto>(url);
        }

        public async Task<bool> CapitalizeExistedIncomeToWarehouse(IncomeDto income)
        {
            var url = $"income/capitalize";

            var content = new StringContent(
                JsonConvert.SerializeObject(income),
                Encoding.UTF8,
                "application/json");

            var res = await _client.PutAsync(url, content);

            // Unlike CapitalizeIncomeToWarehouse, this method does not read the response body.
            // Only an exact 200 OK counts as success.
            return res.StatusCode == HttpStatusCode.OK;
        }

        public async Task<Result> CapitalizeIncomeToWarehouse(IncomeDto income)
        {
            var url = $"income/capitalize";

            var content = new StringContent(
                JsonConvert.SerializeObject(income),
                Encoding.UTF8,
                "application/json");

            var res = await _client.PostAsync(url, content);

            return JsonConvert.DeserializeObject<Result>(await res.Content.ReadAsStringAsync());
        }

        public async Task<bool> CancelIncome(int incomeId)
        {
            var url = $"income/cancel/{incomeId}";

            // The PUT carries an empty JSON-typed body, and the income id travels in the path.
            var content = new StringContent("", Encoding.UTF8, "application/json");

            var res = await _client.PutAsync(url, content);

            return res.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deleting an income is the same call as cancelling it, with no separate delete request.
        /// </summary>
        public Task<bool> DeleteIncome(int incomeId) => CancelIncome(incomeId);
    }
}
