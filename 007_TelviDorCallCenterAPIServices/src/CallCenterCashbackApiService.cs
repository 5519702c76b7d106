/*
 * Forwards cashback requests to the call-center API. Each method serializes its argument to a JSON
 * body, POSTs it to a fixed relative path through the shared CallCenterHttpClient, and turns the
 * reply into a value the caller can test. Exceptions raised while sending or parsing are caught
 * inside each method. They are logged at information level with the path and the exception, and
 * the caller gets an empty response object or false instead.
 */
using TelviDor.CallCenterAPI.Contracts.Interfaces;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelviDor.CallCenterAPI.Services
{
    public class CallCenterCashbackApiService : ICallCenterCashbackApiService
    {
        private readonly CallCenterHttpClient _client;
        private readonly ILogger<CallCenterCashbackApiService> _logger;

        public CallCenterCashbackApiService
            (CallCenterHttpClient client, ILogger<CallCenterCashbackApiService> logger)
        {
            _client = client;
            _logger = logger;
        }

        /// <summary>
        /// The body is deserialized whatever the status code, so an error reply is mapped onto
        /// CheckCashbackResponse as far as its fields match. Only a thrown exception yields the
        /// fresh empty CheckCashbackResponse at the end.
        /// </summary>
        public async Task<CheckCashbackResponse> CheckToken(CashbackToken cashbackToken)
        {
            var uri = "cashback/check-balance/";
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(cashbackToken), Encoding.UTF8, "application/json");
                var response = await _client.PostAsync(uri, content);
                var responseStr = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<CheckCashbackResponse>(responseStr);
            }
            catch (Exception ex)
            {
                _logger.LogInformation("{0}-{1}", uri, ex);
            }
            return new CheckCashbackResponse();
        }

        /// <summary>
        /// Success here means only a 2xx status. The reply body is read and discarded, so its
        /// content never affects the result.
        /// </summary>
        public async Task<bool> CompleteOrderWithCashback(CashbackAndToken cashbackAndToken)
        {
            var uri = "cashback/subtract/";
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(cashbackAndToken), Encoding.UTF8, "application/json");
                var response = await _client.PostAsync(uri, content);
                await response.Content.ReadAsStringAsync();
                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                _logger.LogInformation("{0}-{1}", uri, ex);
            }
            return false;
        }

        public async Task<bool> ReturnCashback(ReturnCashback returnCashback)
        {
            var uri = "cashback/cancel-subtraction/";
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(returnCashback), Encoding.UTF8, "application/json");
                var response = await _client.PostAsync(uri, content);
                var responseStr = await response.Content.ReadAsStringAsync();
                // The reply body is logged on every completed call, successful or not, before the
                // status decides the result.
                _logger.LogInformation(responseStr);
                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                _logger.LogInformation("{0}-{1}", uri, ex);
            }
            return false;
        }
    }
}
