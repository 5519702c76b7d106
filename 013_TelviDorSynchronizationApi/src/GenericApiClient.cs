/*
 * The GET, POST and PUT helpers share ReadResponse. It reads the body once as a string and then
 * either returns a deserialized value or throws. The body-less PutRequestAsync checks only the
 * status. Every response is disposed by a using declaration once it has been read, so callers
 * never handle an HttpResponseMessage. One named client is created in the constructor and reused
 * for every call.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TelviDor.Synchronization.Api.Contracts;
using TelviDor.Synchronization.Api.Contracts.Models;
using Newtonsoft.Json;

namespace TelviDor.Synchronization.Api
{
    /// <summary>
    /// JSON requests through one named HttpClient from the factory. A failed status is returned as
    /// the body when the expected type is a ResponseResult (the server puts Error and ErrorCode
    /// there); for any other type it is thrown as ApiException.
    /// </summary>
    class GenericApiClient
    {
        private readonly HttpClient _httpClient;

        public GenericApiClient(IHttpClientFactory clientFactory, string clientName)
        {
            // The client comes from the factory once and is kept for the life of this instance.
            _httpClient = clientFactory.CreateClient(clientName);
        }

        public async Task<TRes> GetRequestAsync<TRes>(string endpoint, IDictionary<string, string> queries, CancellationToken ct = default)
        {
            // Without queries the endpoint is used as is; otherwise the dictionary goes through
            // QueryUtils.BuildQueryParameters.
            var requestEndpoint = queries == null ? endpoint : QueryUtils.BuildQueryParameters(endpoint, queries);
            // The using declaration disposes the response only after ReadResponse has awaited the
            // body.
            using var response = await _httpClient.GetAsync(requestEndpoint, ct);
            return await ReadResponse<TRes>(response);
        }

        public async Task<TRes> PostRequestAsync<TRes, TBody>(string endpoint, TBody body, CancellationToken ct = default)
        {
            // The body is always serialized to JSON, so a null body is sent as the literal null.
            using var response = await _httpClient.PostAsync(endpoint, GetJsonContent(body), ct);
            return await ReadResponse<TRes>(response);
        }

        public async Task<TRes> PutRequestAsync<TRes, TBody>(string endpoint, TBody body, CancellationToken ct = default)
        {
            using var response = await _httpClient.PutAsync(endpoint, GetJsonContent(body), ct);
            return await ReadResponse<TRes>(response);
        }

        public async Task PutRequestAsync<TBody>(string endpoint, TBody body, CancellationToken ct = default)
        {
            using var response = await _httpClient.PutAsync(endpoint, GetJsonContent(body), ct);
            // Any non-success status throws, using the body's Error text when it parses.
            if (!response.IsSuccessStatusCode)
            {
                throw CreateException(response, await response.Content.ReadAsStringAsync());
            }
        }

        private static async Task<TRes> ReadResponse<TRes>(HttpResponseMessage response)
        {
            var content = await response.Content.ReadAsStringAsync();
            // Deserializes on success. It also deserializes on failure when TRes is ResponseResult
            // or a subclass, so the caller receives the server's Error and ErrorCode instead of an
            // exception. For example, a 400 with TRes ResponseResult returns the parsed error,
            // while the same 400 with TRes a list throws.
            if (response.IsSuccessStatusCode || typeof(ResponseResult).IsAssignableFrom(typeof(TRes)))
            {
                // The filter catches JsonException only on failure, letting an unparsable error
                // body fall through to the throw. On success a JsonException propagates unchanged.
                try
                {
                    var value = JsonConvert.DeserializeObject<TRes>(content);
                    // On failure a null result, such as from an empty body, is not returned and
                    // falls through to the throw. On success null is returned as is.
                    if (value != null || response.IsSuccessStatusCode)
                        return value;
                }
                catch (JsonException) when (!response.IsSuccessStatusCode)
                {
                }
            }

            // Reached for every failure not returned above and for non-success responses whose
            // TRes is not a ResponseResult.
            throw CreateException(response, content);
        }

        /// <summary>
        /// Uses the server's Error text when the body is a ResponseResult, otherwise the raw body.
        /// </summary>
        private static ApiException CreateException(HttpResponseMessage response, string content)
        {
            string error = null;
            try
            {
                // Only Error is taken. A body that is not JSON leaves error null, and so does JSON
                // without Error, so the raw body is used instead.
                error = JsonConvert.DeserializeObject<ResponseResult>(content)?.Error;
            }
            catch (JsonException)
            {
            }

            // The message is the numeric status, the request URI, a colon and then the text. For a
            // 404 with Error "Not found" it ends in ": Not found". A missing RequestMessage leaves
            // the URI part empty.
            return new ApiException($"{(int)response.StatusCode} {response.RequestMessage?.RequestUri}: {error ?? content}");
        }

        private static HttpContent GetJsonContent<T>(T data)
        {
            // UTF-8 JSON content with media type application/json, shared by POST and PUT.
            return new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
        }
    }
}
