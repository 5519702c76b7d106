/*
 * Wraps one injected HttpClient for JSON calls. GetAsync turns the response body into the
 * requested type with Json.NET, while the post, put and delete methods return the raw response so
 * callers can read the status and body themselves.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace TelviDor.API
{
    public class CallCenterHttpClient
    {
        private readonly HttpClient _httpClient;
        public CallCenterHttpClient(HttpClient httpClient) => _httpClient = httpClient;

        public async Task<T> GetAsync<T>(string uri) 
        {
            var response = await _httpClient.GetAsync(uri);
            // The whole body is read into one string before parsing, so the full response is held
            // in memory at once.
            var responseString = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<T>(responseString);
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
