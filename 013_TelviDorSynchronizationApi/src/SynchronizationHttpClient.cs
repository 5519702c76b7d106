/*
 * Thin wrapper over the typed HttpClient configured in Registrar. GetAsync deserializes the body;
 * the other methods return the raw response or nothing.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace TelviDor.Synchronization.Api
{
    public class SynchronizationHttpClient
    {
        private readonly HttpClient _httpClient;

        public SynchronizationHttpClient(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<T> GetAsync<T>(string uri)
        {
            // Any status is accepted, and the body is deserialized as T whatever the response
            // code.
            var response = await _httpClient.GetAsync(uri);
            var content = await response.Content.ReadAsStringAsync();

            return JsonConvert.DeserializeObject<T>(content);
        }

        public async Task<HttpResponseMessage> PostAsync(string uri, HttpContent content)
        {
            // Callers receive the raw response and must check its status themselves.
            var response = await _httpClient.PostAsync(uri, content);
            return response;
        }

        public async Task<HttpResponseMessage> PutAsync(string uri, HttpContent content)
        {
            var response = await _httpClient.PutAsync(uri, content);
            return response;
        }

        public async Task<HttpResponseMessage> DeleteAsync(string uri)
        {
            var response = await _httpClient.DeleteAsync(uri);
            return response;
        }

        public async Task FireAndForget(string uri)
        {
            // The call is still awaited: the task completes once the response arrives, and the
            // response is discarded.
            await _httpClient.GetAsync(uri);
        }
    }
}
