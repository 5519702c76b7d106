/*
 * Wraps one injected HttpClient. GetAsync reads the body as a string and deserializes it with
 * Json.NET into the requested type, and the post, put and delete methods return the raw response
 * to the caller.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace TelviDor.API
{
    public class UpdaterHttpClient
    {
        private readonly HttpClient _httpClient;
        public UpdaterHttpClient(HttpClient httpClient) => _httpClient = httpClient;

        public async Task<T> GetAsync<T>(string uri)
        {
            // Callers pass relative paths, so the injected HttpClient needs its BaseAddress set,
            // or the request throws.
            var response = await _httpClient.GetAsync(uri);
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
