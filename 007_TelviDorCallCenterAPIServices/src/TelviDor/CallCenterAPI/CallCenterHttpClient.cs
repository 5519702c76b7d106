/*
 * Wraps one HttpClient for the call-center services. The relative paths they pass are resolved
 * against the wrapped client's BaseAddress, so it must have one. Only GetAsync checks the status
 * and parses JSON. PostAsync, PutAsync and DeleteAsync return the raw response, so each caller
 * inspects IsSuccessStatusCode and reads the body itself.
 */
using Newtonsoft.Json;
using System.Net.Http;
using System.Threading.Tasks;

namespace TelviDor.CallCenterAPI
{
    public class CallCenterHttpClient
    {
        private readonly HttpClient _httpClient;

        public CallCenterHttpClient(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<T> GetAsync<T>(string uri)
        {
            // A non-success status throws HttpRequestException, and a body that doesn't
            // match T throws from JsonConvert.
            var response = await _httpClient.GetAsync(uri);
            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }

        public async Task<HttpResponseMessage> PostAsync(string uri, HttpContent content)
        {
            return await _httpClient.PostAsync(uri, content);
        }

        public async Task<HttpResponseMessage> PutAsync(string uri, HttpContent content)
        {
            return await _httpClient.PutAsync(uri, content);
        }

        public async Task<HttpResponseMessage> DeleteAsync(string uri)
        {
            return await _httpClient.DeleteAsync(uri);
        }
    }
}
