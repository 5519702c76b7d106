/*
 * Sends a provider to the call-center API. The same POST to "providers/" serves creation and
 * update alike, with no id in the path. The DTO goes unwrapped as the JSON body, and the reply is
 * parsed straight into a CallCenterProviderDto.
 */
using TelviDor.CallCenterAPI.Contracts.Interfaces;
using TelviDor.CallCenterAPI.Contracts.Models;
using TelviDor.Shared.Responses;
using Newtonsoft.Json;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelviDor.CallCenterAPI.Services
{
    public class CallCenterProviderApiService : ICallCenterProviderApiService
    {
        private readonly CallCenterHttpClient _client;

        public CallCenterProviderApiService(CallCenterHttpClient client)
        {
            _client = client;
        }

        public async Task<Result<CallCenterProviderDto>> CreateOrUpdateProvider(CallCenterProviderDto callCenterProviderDto)
        {
            var uri = $"providers/";
            var content = new StringContent(JsonConvert.SerializeObject(callCenterProviderDto), Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(uri, content);
            // The body is read before the status check. On a non-2xx status it is dropped and no
            // message is set, so the caller learns only that the call failed.
            var str = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                return new Result<CallCenterProviderDto>()
                {
                    IsSuccess = false
                };
            }
            // A non-success status yields IsSuccess false; otherwise IsSuccess is true unless
            // deserialization throws; exceptions propagate to the caller.
            var result = JsonConvert.DeserializeObject<CallCenterProviderDto>(str);
            return new Result<CallCenterProviderDto>()
            {
                Value = result,
                IsSuccess = true
            };
        }
    }
}
