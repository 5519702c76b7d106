/*
 * Posts a semi-product as JSON to semi-products/ and returns the server's deserialized reply
 * together with the HTTP success flag. The same endpoint and verb are used whatever the item's
 * state. This service has no logger and no try/catch, unlike the other call-center services here,
 * so network or JSON errors propagate to the caller.
 */
using TelviDor.CallCenterAPI.Contracts.Interfaces;
using TelviDor.CallCenterAPI.Contracts.Models;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace TelviDor.CallCenterAPI.Services
{
	public class CallCenterSemiProductApiService : ICallCenterSemiProductApiService
    {
        private readonly CallCenterHttpClient _client;

		public CallCenterSemiProductApiService(CallCenterHttpClient client)
		{
			_client = client;
        }

        public async Task<Result<CallCenterSemiProductDto>> CreateOrUpdateSemiProduct(CallCenterSemiProductDto product)
        {
            var url = "semi-products/";
            var content = new StringContent(JsonConvert.SerializeObject(product), Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(url, content);
            var resultString = await response.Content.ReadAsStringAsync();
            var result = JsonConvert.DeserializeObject<CallCenterSemiProductDto>(resultString);

            // Marked successful only when the HTTP status indicates success.
            return new Result<CallCenterSemiProductDto>()
            {
                Value = result,
                IsSuccess = response.IsSuccessStatusCode,
            };
        }
    }
}
