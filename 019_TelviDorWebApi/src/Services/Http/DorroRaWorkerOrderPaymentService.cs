/*
 * Pushes worker payment changes through the HttpClient named "DorroRa". A POST of the DTO as UTF-8
 * JSON creates or updates a payment, and a DELETE keyed by order id removes the payment when an
 * order is cancelled. Both methods report only whether the response status was 2xx, and client
 * exceptions propagate to the caller.
 */
namespace TelviDor.WebApi.Services.Http
{
    using TelviDor.Shared.DTO;

    using Newtonsoft.Json;

    using System;
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;

    public class DorroRaWorkerOrderPaymentService : IDorroRaWorkerOrderPaymentService
    {
        HttpClient _client;

        public DorroRaWorkerOrderPaymentService(IHttpClientFactory httpClientFactory)
        {
            _client = httpClientFactory.CreateClient("DorroRa");
        }

        public async Task<bool> CreateOrUpdateWorkerPayment(DorroRaWorkerOrderPaymentDto dto)
        {
            var requestUri = "WorkerPaymentOrder/";
            string serialized = JsonConvert.SerializeObject(dto);
            var content = new StringContent(serialized, Encoding.UTF8, "application/json");
            // The URI is relative, so the target depends on the base address registered for the
            // named client.
            var response = await _client.PostAsync(requestUri, content);
            
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> OrderCanceld(int orderId)
        {
            // The order id goes into the route segment, so for example 42 becomes
            // "WorkerPaymentOrder/by-order-id/42".
            var requestUri = $"WorkerPaymentOrder/by-order-id/{orderId}";
            var response = await _client.DeleteAsync(requestUri);

            return response.IsSuccessStatusCode;
        }
    }
}
