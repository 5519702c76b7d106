/*
 * Every public method maps to one POST endpoint under CallCenterItem and goes through Post. Post
 * serializes the body as JSON and reduces the response to its success flag. The parameterless
 * synchronize calls send no payload.
 */
using TelviDor.API.Interfaces;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using Newtonsoft.Json;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelviDor.API.Services
{
    /// <summary>
    /// Asks the server to pull reference data from the cloud; each call reports only whether the
    /// server answered with a success status.
    /// </summary>
    public class CallCenterItemApiService : ICallCenterItemApiService
    {
        private readonly TelviDorHttpClient _client;

        public CallCenterItemApiService(TelviDorHttpClient client) => _client = client;

        public Task<bool> UpdateCategoriesAndProducts(CategoryAndProductSync syncObj)
            => Post("CallCenterItem/update-categories-and-products", syncObj);

        public Task<bool> SynchronizeWorkers() => Post("CallCenterItem/synchronize-workers", null);

        public Task<bool> SynchronizeWarehouseItems(WarehouseItemSyncParam warehouseItemSyncParam)
            => Post("CallCenterItem/synchronize-warehouseitems", warehouseItemSyncParam);

        public Task<bool> SynchronizeTransactionCategories() => Post("CallCenterItem/synchronize-transaction-categories", null);

        public Task<bool> SynchronizePaymentMethods() => Post("CallCenterItem/synchronize-payment-methods", null);

        /// <summary>
        /// This is the single send path for the class, so a change to encoding or content type
        /// affects every endpoint at once.
        /// </summary>
        private async Task<bool> Post(string url, object body)
        {
            // A null body is sent as an empty string rather than the JSON literal null, yet it is
            // still labelled application/json.
            var content = new StringContent(body == null ? "" : JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(url, content);
            // Only the status is inspected and the response body is never read. Transport failures
            // from PostAsync are not caught here and surface through the returned task.
            return response.IsSuccessStatusCode;
        }
    }
}
