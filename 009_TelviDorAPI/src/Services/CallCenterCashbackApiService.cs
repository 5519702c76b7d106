/*
 * Checks a cashback token by posting it as JSON through TelviDorHttpClient and parsing the reply
 * into a CheckCashbackResponse.
 */
using TelviDor.API.Interfaces;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using Newtonsoft.Json;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelviDor.API.Services
{
    public class CallCenterCashbackApiService : ICallCenterCashbackApiService
    {
        private readonly TelviDorHttpClient _client;
        public CallCenterCashbackApiService(TelviDorHttpClient client) => _client = client;

        public async Task<CheckCashbackResponse> CheckToken(CashbackToken cashbackToken)
        {
            var uri = $"CallCenterCashback/check-cashback";
            StringContent content = new StringContent(JsonConvert.SerializeObject(cashbackToken), Encoding.UTF8, "application/json");
            // The token travels in a POST body rather than in the URL. The reply body is parsed
            // whatever the status code is.
            var response = await _client.PostAsync(uri, content);
            var responseString = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<CheckCashbackResponse>(responseString);
        }
    }
}
