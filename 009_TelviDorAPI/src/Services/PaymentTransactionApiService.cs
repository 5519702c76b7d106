/*
 * Sends create, delete, list and update calls for cash transactions as JSON over HTTP. Create
 * returns the server's Result, deserialized from the body whatever the status code. Delete and
 * update reduce the reply to a success flag and drop the body.
 */
using TelviDor.Shared.DTO;
using TelviDor.API.Interfaces;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using TelviDor.Shared.Responses;
using TelviDor.Domain.Entities.DTO;

namespace TelviDor.API.Services
{
    /// <summary>
    /// Client for cash transaction endpoints; every call goes through the shared TelviDorHttpClient,
    /// whose base address the relative URLs here depend on.
    /// </summary>
    public class PaymentTransactionApiService : IPaymentTransactionApiService
    {
        private readonly TelviDorHttpClient _client;

        public PaymentTransactionApiService(TelviDorHttpClient client)
        {
            _client = client;
        }
        public async Task<Result> CreatePaymentTransaction(CreateUpdatePaymentTransactionDto createUpdatePaymentOutcomeDto)
        {
            string Url = $"paymentTransaction/";
            var httpContent = new StringContent(JsonConvert.SerializeObject(createUpdatePaymentOutcomeDto), Encoding.UTF8, "application/json");
            // Create and update use the same bare path and differ only in verb: POST here, PUT in
            // UpdatePaymentTransaction.
            var response = await _client.PostAsync(Url, httpContent);
            return JsonConvert.DeserializeObject<Result>(await response.Content.ReadAsStringAsync());
        }

        public async Task<bool> DeletePaymentTransaction(int id)
        {
            // The id is appended as a path segment, so 42 gives "paymentTransaction/42". Any error
            // body is ignored, and only whether the status code was a success decides the returned
            // bool.
            var Url = $"paymentTransaction/{id}";
            var response = await _client.DeleteAsync(Url);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Every filter is always put in the query, including worker ids of 0, so any special
        /// meaning of 0 is left to the server.
        /// </summary>
        public async Task<PaginationObjectWithTotal<PaymentTransactionsDto>> GetPaymentTransactions(int currentPage, int pageSize, int createdWorkerId,
            int assignedToWorkerId, DateTime fromDate, DateTime toDate)
        {
            // Dates are formatted as yyyy/MM/dd with a quoted slash, whatever the culture; the time
            // of day is dropped, so 2024-05-01 14:30 is sent as the whole day.
            string Url = $"paymentTransaction/?currentPage={currentPage}&pageSize={pageSize}&createdWorkerId={createdWorkerId}&" +
                $"assignedToWorkerId={assignedToWorkerId}&fromDate={fromDate:yyyy'/'MM'/'dd}&toDate={toDate:yyyy'/'MM'/'dd}";
            // Nothing here checks the status or a null result; the value from the client's typed
            // GetAsync is returned as is.
            var response = await _client.GetAsync<PaginationObjectWithTotal<PaymentTransactionsDto>>(Url);
            return response;
        }
        public async Task<bool> UpdatePaymentTransaction(CreateUpdatePaymentTransactionDto createUpdatePaymentOutcomeDto)
        {
            string Url = $"paymentTransaction/";
            var httpContent = new StringContent(JsonConvert.SerializeObject(createUpdatePaymentOutcomeDto), Encoding.UTF8, "application/json");
            var response = await _client.PutAsync(Url, httpContent);
            return response.IsSuccessStatusCode;
        }
    }
}
