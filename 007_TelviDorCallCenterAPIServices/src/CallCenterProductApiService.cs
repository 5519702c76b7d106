/*
 * Creates, updates and deletes products on the call-center API without catching exceptions. Create
 * and update wrap the DTO as {"product": ...} and read the body only on a 2xx status, taking Value
 * from the Result member of a ModelForServerRoot envelope. A non-2xx status returns an empty
 * Result with nothing set. Delete reports the status as a bool. Network and JSON errors propagate
 * to the caller.
 */
using TelviDor.CallCenterAPI.Contracts.Interfaces;
using TelviDor.CallCenterAPI.Contracts.Models;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using Newtonsoft.Json;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelviDor.CallCenterAPI.Services
{
    public class CallCenterProductApiService : ICallCenterProductApiService
    {
        private readonly CallCenterHttpClient _client;

        public CallCenterProductApiService(CallCenterHttpClient client)
        {
            _client = client;
        }

        /// <summary>
        /// Create POSTs to "products/", while UpdateProduct PUTs to "products/{Id}/". With Id 5 an
        /// update targets "products/5/", and the id also travels inside the wrapped body.
        /// </summary>
        public async Task<Result<CallCenterProductDto>> CreateProduct(CallCenterProductDto product)
        {
            var uri = "products/";
            var content = new StringContent(JsonConvert.SerializeObject(new { product = product }), Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(uri, content);

            // The body is read only on success, so an error reply's text is neither parsed nor
            // returned.
            if (response.IsSuccessStatusCode)
            {
                var str = await response.Content.ReadAsStringAsync();
                var result = JsonConvert.DeserializeObject<ModelForServerRoot<CallCenterProductDto>>(str);

                return new Result<CallCenterProductDto>()
                {
                    Value = result.Result,
                    IsSuccess = true
                };
            }
            return new Result<CallCenterProductDto>();
        }

        public async Task<bool> DeleteProduct(int id)
        {
            var uri = $"products/{id}/";
            var response = await _client.DeleteAsync(uri);
            return response.IsSuccessStatusCode;
        }

        public async Task<Result<CallCenterProductDto>> UpdateProduct(CallCenterProductDto product)
        {
            var uri = $"products/{product.Id}/";
            var content = new StringContent(JsonConvert.SerializeObject(new { product = product }), Encoding.UTF8, "application/json");
            var response = await _client.PutAsync(uri, content);

            if (response.IsSuccessStatusCode)
            {
                var str = await response.Content.ReadAsStringAsync();
                var result = JsonConvert.DeserializeObject<ModelForServerRoot<CallCenterProductDto>>(str);

                return new Result<CallCenterProductDto>()
                {
                    Value = result.Result,
                    IsSuccess = true
                };
            }
            return new Result<CallCenterProductDto>();
        }
    }
}
