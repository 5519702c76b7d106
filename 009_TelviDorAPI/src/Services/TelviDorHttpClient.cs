/*
 * Forwards each HTTP verb unchanged to the injected HttpClient. Only the generic GetAsync does
 * more: it reads the body as a string and deserializes it with Newtonsoft.Json.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace TelviDor.API.Services
{
    /// <summary>
    /// Wrapper over the HttpClient whose base address is the server's api root
    /// ({proto}://{ip}:{port}/api/v1/), so the services pass relative URIs.
    /// </summary>
    public class TelviDorHttpClient
    {
        private readonly HttpClient _httpClient;
        public TelviDorHttpClient(HttpClient httpClient) => _httpClient = httpClient;

        public async Task<T> GetAsync<T>(string uri)
        {
            // No status check happens here, so a non-success reply is deserialized exactly like a
            // successful one.
            var response = await _httpClient.GetAsync(uri);
            var responseString = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<T>(responseString);
        }

        /// <summary>
        /// The non-generic overloads hand back the raw HttpResponseMessage, and the caller decides
        /// how to read and dispose it.
        /// </summary>
        public Task<HttpResponseMessage> GetAsync(string uri) => _httpClient.GetAsync(uri);

        public Task<HttpResponseMessage> PostAsync(string uri, HttpContent content) => _httpClient.PostAsync(uri, content);

        public Task<HttpResponseMessage> PutAsync(string uri, HttpContent content) => _httpClient.PutAsync(uri, content);

        public Task<HttpResponseMessage> DeleteAsync(string uri) => _httpClient.DeleteAsync(uri);
    }
}
