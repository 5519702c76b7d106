using TelviDor.API.Exceptions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelviDor.API
{
    /// <summary>
    /// Base of ApiClient: typed JSON calls on the HttpClient whose base address is the server's api
    /// root. A reply is read whatever its status, so a failed Result body comes back as a value; a
    /// failed connection or a body that is not the expected JSON throws ApiException.
    /// </summary>
    public class GenericApiClient
    {
        private readonly HttpClient _httpClient;

        public GenericApiClient(HttpClient httpClient) => _httpClient = httpClient;

        public Uri BaseAddress => _httpClient.BaseAddress;

        protected Task<TRes> GetRequestAsync<TRes>(string endpoint)
            => SendAsync<TRes>(() => _httpClient.GetAsync(endpoint));

        /// <summary>
        /// The queries are appended as "?key=value&amp;..." with the values escaped.
        /// </summary>
        protected Task<TRes> GetRequestAsync<TRes>(string endpoint, IDictionary<string, string> queries)
            => GetRequestAsync<TRes>(queries == null || queries.Count == 0 ? endpoint
                : endpoint + "?" + string.Join("&", queries.Select(q => $"{q.Key}={Uri.EscapeDataString(q.Value ?? string.Empty)}")));

        protected Task<TRes> PostRequestAsync<TRes, TBody>(string endpoint, TBody body)
            => SendAsync<TRes>(() => _httpClient.PostAsync(endpoint, ToJsonContent(body)));

        protected Task<TRes> PutRequestAsync<TRes, TBody>(string endpoint, TBody body)
            => SendAsync<TRes>(() => _httpClient.PutAsync(endpoint, ToJsonContent(body)));

        protected Task<TRes> DeleteRequestAsync<TRes>(string endpoint)
            => SendAsync<TRes>(() => _httpClient.DeleteAsync(endpoint));

        protected async Task<bool> DeleteRequestAsync(string endpoint)
        {
            try
            {
                return (await _httpClient.DeleteAsync(endpoint)).IsSuccessStatusCode;
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                throw new ApiException(ex.Message, ex);
            }
        }

        private static HttpContent ToJsonContent<TBody>(TBody body)
            => new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");

        private static async Task<TRes> SendAsync<TRes>(Func<Task<HttpResponseMessage>> send)
        {
            HttpResponseMessage response;
            string content;
            try
            {
                response = await send();
                content = await response.Content.ReadAsStringAsync();
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                throw new ApiException(ex.Message, ex);
            }

            try
            {
                return JsonConvert.DeserializeObject<TRes>(content);
            }
            catch (JsonException ex)
            {
                // An error reply of the shape {"Error": "..."} gives its text; any other gives the status.
                string message = null;
                try { message = JsonConvert.DeserializeObject<ErrorData>(content)?.Error; } catch (JsonException) { }
                throw new ApiException(message ?? $"{(int)response.StatusCode} {response.ReasonPhrase}", ex);
            }
        }
    }
}
