/*
 * Drives the lifecycle of worker personal orders on the backend: creating and updating them,
 * completing or cancelling them by id, and changing the state of their items. Calls that return
 * Result read it from the response body without checking the status code, so the server's own
 * error Result reaches the caller. The bool-returning call and MakeOrderItemsReadyStatus keep only
 * whether the status was a success. Reads use the client's typed GetAsync.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.API.Interfaces;
using TelviDor.Shared.Request;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelviDor.API.Services
{
    public class PersonalOrderApiService : IPersonalOrderApiService
    {
        private readonly TelviDorHttpClient _client;

        public PersonalOrderApiService(TelviDorHttpClient client)
        {
            _client = client;
        }
        public async Task<Result<WorkerPersonalOrderResponse>> CreateOrder(CreateWorkerPersonalOrderRequest request)
        {
            var Url = "workerPersonalOrder/";
            var httpContent = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(Url, httpContent);
            return JsonConvert.DeserializeObject<Result<WorkerPersonalOrderResponse>>(await response.Content.ReadAsStringAsync());
        }

        public async Task<Result<WorkerPersonalOrderResponse>> UpdateOrder(UpdateWorkerPersonalOrderRequest request)
        {
            var Url = "workerPersonalOrder/";
            var httpContent = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
            var response = await _client.PutAsync(Url, httpContent);
            return JsonConvert.DeserializeObject<Result<WorkerPersonalOrderResponse>>(await response.Content.ReadAsStringAsync());
        }

        public async Task<Result> FastCompleteOrder(int orderId)
        {
            var url = $"workerPersonalOrder/complete/{orderId}";
            // Complete and cancel carry the order id in the path and send an empty body labelled
            // as JSON. For example, order 12 goes to "workerPersonalOrder/complete/12".
            var httpContent = new StringContent("", Encoding.UTF8, "application/json");
            var response = await _client.PutAsync(url, httpContent);
            return JsonConvert.DeserializeObject<Result>(await response.Content.ReadAsStringAsync());
        }

        public async Task<IEnumerable<PersonalWorkerOrderDto>?> GetActiveOrders()
        {
            var url = "workerPersonalOrder/active";
            return await _client.GetAsync<IEnumerable<PersonalWorkerOrderDto>>(url);
        }

        public async Task<PersonalWorkerOrderAsObjectDto> GetPersonalWorkerOrder(int id)
        {
            var Url = $"workerPersonalOrder/{id}";
            return await _client.GetAsync<PersonalWorkerOrderAsObjectDto>(Url);
        }

        public async Task<Result> CancelOrder(int orderId)
        {
            var url = $"workerPersonalOrder/cancel/{orderId}";
            var httpContent = new StringContent("", Encoding.UTF8, "application/json");
            var response = await _client.PutAsync(url, httpContent);
            return JsonConvert.DeserializeObject<Result>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// The reply body is discarded, so a false result gives no detail about why the state
        /// change failed.
        /// </summary>
        public async Task<bool> ChangerderItemState(ChangeOrderItemsState changeOrderItemsState)
        {
            var Url = $"workerPersonalOrder/change-orderitem-state";
            var httpContent = new StringContent(JsonConvert.SerializeObject(changeOrderItemsState), Encoding.UTF8, "application/json");
            var response = await _client.PutAsync(Url, httpContent);
            return response.IsSuccessStatusCode;
        }

        public async Task<Result> MakeOrderItemsReadyStatus(IEnumerable<int> orderItemIds)
        {
            var Url = "workerPersonalOrder/order-item-ready";
            // The ids go out as a bare JSON array, such as [3,7]. An empty sequence is sent as []
            // with no local check.
            var httpContent = new StringContent(JsonConvert.SerializeObject(orderItemIds), Encoding.UTF8, "application/json");
            var response = await _client.PutAsync(Url, httpContent);
            // The reply body is never read, so any message the server sends is replaced by the
            // plain Success or Fail value.
            return response.IsSuccessStatusCode ? Result.Success : Result.Fail;
        }
    }
}
