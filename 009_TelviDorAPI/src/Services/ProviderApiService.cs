/*
 * Calls the server's provider endpoints to list, create, update and delete providers, record and
 * cancel payment transactions, and read income, outcome and debit-credit figures over a date
 * range. It derives from GenericItemApiService<ProviderDto>, sets the inherited BaseUrl to
 * "provider" in its constructor and uses the inherited _client for every request. Some paths are
 * built from BaseUrl and others spell out "provider", so changing BaseUrl moves only the former.
 * Bodies are serialized to UTF-8 JSON, and most write calls parse the response into a Result
 * whatever the status.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using TelviDor.API.Interfaces;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;

namespace TelviDor.API.Services
{
    public class ProviderApiService : GenericItemApiService<ProviderDto>, IProviderApiService
    {
        public ProviderApiService(TelviDorHttpClient httpClient) : base(httpClient)
        {
            // Set here so the paths built from BaseUrl below resolve under provider/.
            base.BaseUrl = "provider";
        }

        public async Task<Result> CreateProvider(ProviderDto model)
        {
            // CreateProvider and UpdateProvider share the path provider/ and differ only in POST
            // versus PUT.
            string url = $"{base.BaseUrl}/";

            StringContent content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await _client.PostAsync(url, content);

            Result result = JsonConvert.DeserializeObject<Result>(
                await response.Content.ReadAsStringAsync());

            return result;
        }

        public async Task<Result> CancelProviderTransaction(int transactionId)
        {
            string url = $"provider/transaction/{transactionId}/cancel";

            // Cancelling sends no data, so the body is an empty string.
            StringContent content = new StringContent("", Encoding.UTF8, "application/json");
            HttpResponseMessage response = await _client.PutAsync(url, content);
            Result result = JsonConvert.DeserializeObject<Result>(
                await response.Content.ReadAsStringAsync());

            return result;
        }

        public async Task<Result> DeleteProvider(int id)
        {
            string url = $"provider/{id}";
            HttpResponseMessage response = await _client.DeleteAsync(url);

            // A successful delete returns Result.Success without reading the body. Only a failed
            // response is parsed, so the server's error Result reaches the caller.
            if (response.IsSuccessStatusCode)
            {
                return Result.Success;
            }

            Result result = JsonConvert.DeserializeObject<Result>(
                await response.Content.ReadAsStringAsync());

            return result;
        }

        public async Task<IEnumerable<ProviderDto>> GetAllProviders()
        {
            string url = "provider/all";

            return await _client.GetAsync<IEnumerable<ProviderDto>>(url);
        }

        public async Task<IEnumerable<ProviderIncomeDto>> GetProviderIncomes(int providerId, DateTime fromDate, DateTime toDate)
        {
            // Dates are formatted as in 2024/03/05 14:07:00 and not URL-encoded, so the space and
            // colons go into the query as written. The separators are quoted, so they do not
            // follow the current culture.
            return await _client.GetAsync<IEnumerable<ProviderIncomeDto>>($"{BaseUrl}/{providerId}/transactions/income?fromDate={fromDate:yyyy'/'MM'/'dd HH':'mm':'ss}&toDate={toDate:yyyy'/'MM'/'dd HH':'mm':'ss}");
        }

        /// <summary>
        /// Uses the same unescaped, culture-independent date format as GetProviderIncomes, so both
        /// ends of the range reach the server in one shape.
        /// </summary>
        public async Task<IEnumerable<ProviderPaymentTransactionDto>> GetProviderOutcomes(int providerId, DateTime fromDate, DateTime toDate)
        {
            return await _client.GetAsync<IEnumerable<ProviderPaymentTransactionDto>>($"{BaseUrl}/{providerId}/transactions/outcome?fromDate={fromDate:yyyy'/'MM'/'dd HH':'mm':'ss}&toDate={toDate:yyyy'/'MM'/'dd HH':'mm':'ss}");
        }

        public async Task<Result<ProviderDto>> MakePayment(ProviderPaymentDto providerPaymentDto)
        {
            // The payment goes to provider/transaction, and the reply is read as
            // Result<ProviderDto>, so a response can carry a provider object along with its
            // status.
            string url = BaseUrl + "/transaction";

            StringContent content = new StringContent(JsonConvert.SerializeObject(providerPaymentDto), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await _client.PostAsync(url, content);

            Result<ProviderDto> result = JsonConvert.DeserializeObject<Result<ProviderDto>>(
                await response.Content.ReadAsStringAsync());

            return result;
        }

        public async Task<Result> UpdateProvider(ProviderDto model)
        {
            string url = $"{base.BaseUrl}/";

            StringContent content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await _client.PutAsync(url, content);

            Result result = JsonConvert.DeserializeObject<Result>(
                await response.Content.ReadAsStringAsync());

            return result;
        }

        public Task<ProviderDebitCreditData> GetProviderDebitCredit(int providerId, DateTime fromDate, DateTime toDate)
        {
            // Returns the client's task directly instead of awaiting it. The date range is
            // formatted as in GetProviderIncomes.
            return _client.GetAsync<ProviderDebitCreditData>($"{BaseUrl}/{providerId}/debit-credit?fromDate={fromDate:yyyy'/'MM'/'dd HH':'mm':'ss}&toDate={toDate:yyyy'/'MM'/'dd HH':'mm':'ss}");
        }
    }
}
