/*
 * Forwards a pre-serialized synchronization request to the server and condenses the reply into a
 * SynchronizationResponse. MakeRequest picks the verb from the request's method name and prefixes
 * the fragment with "api/v1/". It sends through the named "WebEvnovik" client. A success body is
 * read for a numeric id, while a 400, 401 or 403 body is read for an error message via
 * TryDeserializeResponse.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using TelviDor.Synchronization.Api.Contracts.Models;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace TelviDor.Synchronization.Api
{
    public class SynchronizationBaseApiService : ISynchronizationBaseApiService
    {
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly ILogger<SynchronizationBaseApiService> _logger;

        public SynchronizationBaseApiService(IHttpClientFactory httpClientFactory, ILogger<SynchronizationBaseApiService> logger)
        {
            _httpClientFactory = httpClientFactory;
            _logger = logger;
        }

        public async Task<SynchronizationResponse> MakeRequest(SynchronizationRequest synchronizationRequest)
        {
            var client = _httpClientFactory.CreateClient("WebEvnovik");

            var stringContent = new StringContent(synchronizationRequest.Body, Encoding.UTF8, "application/json");
            HttpResponseMessage httpResponseMessage = null;
            var errorContent = string.Empty;

            // For example, the fragment "order/5" becomes "api/v1/order/5", resolved against the
            // host root.
            var url = "api/v1/" + synchronizationRequest.UrlFragment;
            // Only the exact, case-sensitive "PUT", "POST" and "DELETE" match. Any other value,
            // GET included, sends nothing and leaves the response null, which yields IsSuccess
            // false and a null StatusCode.
            if (synchronizationRequest.HttpMethod == HttpMethod.Put.Method)
            {
                httpResponseMessage = await client.PutAsync(url, stringContent);
            }

            if (synchronizationRequest.HttpMethod == HttpMethod.Post.Method)
            {
                httpResponseMessage = await client.PostAsync(url, stringContent);
            }

            if (synchronizationRequest.HttpMethod == HttpMethod.Delete.Method)
            {
                // DELETE sends no body, so the prepared JSON content is unused on this path.
                httpResponseMessage = await client.DeleteAsync(url);
            }

            int articulId = 0;
            if (httpResponseMessage != null && httpResponseMessage.IsSuccessStatusCode)
            {
                try
                {
                    var content = await httpResponseMessage.Content.ReadAsStringAsync();
                    if (!string.IsNullOrWhiteSpace(content))
                    {
                        // A body such as {"Id":42} gives 42. A JSON null or a body without Id
                        // leaves 0.
                        articulId = JsonConvert.DeserializeObject<ArticulId>(content)?.Id ?? 0;
                    }
                }
                catch (JsonException)
                {
                    // A body that cannot be read as ArticulId is logged, yet the call still counts
                    // as success with ArticulId 0.
                    _logger.LogWarning("Can not parse into articulId {0}", url);
                }
            }
            else if (httpResponseMessage != null &&
                     (httpResponseMessage.StatusCode == HttpStatusCode.BadRequest ||
                     httpResponseMessage.StatusCode == HttpStatusCode.Unauthorized ||
                     httpResponseMessage.StatusCode == HttpStatusCode.Forbidden))
            {
                // Other failure codes, such as 500, skip this branch and return an empty Content.
                var content = await TryDeserializeResponse(httpResponseMessage);
                if (content != null)
                {
                    errorContent = content.Error;
                    _logger.LogError($"Synchronization bad response: {content.Error}");
                }
            }

            return new SynchronizationResponse
            {
                ArticulId = articulId,
                Content = errorContent,
                IsSuccess = httpResponseMessage != null && httpResponseMessage.IsSuccessStatusCode,
                StatusCode = httpResponseMessage?.StatusCode
            };
        }

        private async Task<ResponseResult> TryDeserializeResponse(HttpResponseMessage httpResponseMessage)
        {
            var content = await httpResponseMessage.Content.ReadAsStringAsync();
            try
            {
                // A literal null body returns null, which the caller's null check handles.
                return Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseResult>(content);
            }
            catch (Exception)
            {
                // Any parse failure falls back to ResponseResult.CreateError with the raw body
                // text.
                return ResponseResult.CreateError(content);
            }
        }
    }

    /// <summary>
    /// Shape of a success body; only Id is read from it.
    /// </summary>
    class ArticulId
    {
        public int Id { get; set; }
    }
}
