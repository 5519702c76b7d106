/*
 * Shared HTTP-and-JSON layer that the integration services derive from. Each instance takes its
 * own HttpClient from the factory by client name, sends JSON bodies with Newtonsoft and turns
 * every outcome into an ApiResult instead of throwing. The public verbs only build the URL or body
 * and pass a request lambda to one of two ExecuteAsync methods. The typed one deserializes the
 * body into TRes; the untyped one ignores the body. Both run the status check in CheckForErrors
 * first, and headers set through the two setters stay on this instance's client for all later
 * requests.
 */
using Evnovik.Integration.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Evnovik.Integration
{
    internal class GenericApiClient
    {
        /// <summary>
        /// Created once per instance, so default headers set on it apply to every request this
        /// instance makes.
        /// </summary>
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Used both for request bodies and for reading responses, so whatever SetOptions changes
        /// applies in both directions.
        /// </summary>
        private readonly JsonSerializerSettings _jsonSerializerOptions = new();

        public GenericApiClient(IHttpClientFactory clientFactory,string clientName)
        {
            _httpClient = clientFactory.CreateClient(clientName);
            // The virtual hook runs from the constructor, so an override executes before the
            // derived class's constructor body and must not rely on fields that body sets.
            SetOptions(_jsonSerializerOptions);
        }

        public void SetAuthorizationHeader(string scheme, string value)
        {
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(scheme, value);
        }

        public void SetRequestHeader(string key, string value)
        {
            // Removing first makes this a replace; without it, Add would put a second value on an
            // existing header.
            if (_httpClient.DefaultRequestHeaders.Contains(key))
                _httpClient.DefaultRequestHeaders.Remove(key);

            _httpClient.DefaultRequestHeaders.Add(key, value);
        }

        public Task<ApiResult<TRes>> GetAsync<TRes>(string endpoint, CancellationToken ct = default)
            => GetAsync<TRes>(endpoint, queries: null, ct);

        public async Task<ApiResult<TRes>> GetAsync<TRes>(string endpoint, IDictionary<string,string> queries, CancellationToken ct = default)
        {
            string requestEndpoint = endpoint;
            // An empty dictionary is treated like null, so the endpoint is sent as given.
            if (queries != null && queries.Count > 0)
            {
                requestEndpoint = QueryUtils.BuildQueryParameters(endpoint, queries);
            }

            return  await ExecuteAsync<TRes>(() =>
                    _httpClient.GetAsync(requestEndpoint, ct),ct);
        }

        public Task<ApiResult<TRes>> PostAsync<TRes, TBody>(string endpoint, TBody body, CancellationToken ct = default)
        {
            // GetJsonContent is called inside the lambda, so a serialization failure is thrown
            // within ExecuteAsync's try and comes back as an Unknown result instead of escaping.
            return ExecuteAsync<TRes>(() =>
                    _httpClient.PostAsync(endpoint, GetJsonContent(body), ct),ct);
        }

        public Task<ApiResult> PostAsync<TBody>(string endpoint, TBody body, CancellationToken ct = default)
        {
            return ExecuteAsync(() =>
                    _httpClient.PostAsync(endpoint, GetJsonContent(body), ct),ct);
        }

        public Task<ApiResult<TRes>> PutAsync<TRes, TBody>(string endpoint, TBody body, CancellationToken ct = default)
        {
            return ExecuteAsync<TRes>(() =>
                    _httpClient.PutAsync(endpoint, GetJsonContent(body), ct),ct);
        }

        public Task<ApiResult> PutAsync<TBody>(string endpoint, TBody body, CancellationToken ct = default)
        {
            return ExecuteAsync(() =>
                    _httpClient.PutAsync(endpoint, GetJsonContent(body), ct),ct);
        }

        public Task<ApiResult<TRes>> DeleteAsync<TRes>(string endpoint, CancellationToken ct = default)
            => DeleteAsync<TRes>(endpoint, queries: null, ct);

        public async Task<ApiResult<TRes>> DeleteAsync<TRes>(string endpoint,IDictionary<string,string> queries, CancellationToken ct = default)
        {
            string requestEndpoint = endpoint;
            if (queries != null && queries.Count > 0)
            {
                requestEndpoint = QueryUtils.BuildQueryParameters(endpoint, queries);
            }

            return await ExecuteAsync<TRes>(() =>
                    _httpClient.DeleteAsync(requestEndpoint,ct), ct);
        }

        public Task<ApiResult> DeleteAsync(string endpoint, CancellationToken ct = default)
            => DeleteAsync(endpoint, queries: null, ct);

        public async Task<ApiResult> DeleteAsync(string endpoint, IDictionary<string, string> queries, CancellationToken ct = default)
        {
            string requestEndpoint = endpoint;
            if (queries != null && queries.Count > 0)
            {
                requestEndpoint = QueryUtils.BuildQueryParameters(endpoint, queries);
            }

            return await ExecuteAsync(() =>
                     _httpClient.DeleteAsync(requestEndpoint, ct), ct);
        }

        /// <summary>
        /// The typed path runs a status check, then reads the body as a string, then deserializes
        /// the JSON, and each stage's failure maps to its own ApiErrorCode. The response is
        /// disposed when the method returns, after its content has been read.
        /// </summary>
        private async Task<ApiResult<TRes>> ExecuteAsync<TRes>(Func<Task<HttpResponseMessage>> requestFunc,CancellationToken ct)
        {
            try
            {
                using var response = await requestFunc();
                var errorResult = CheckForErrors<TRes>(response);
                // For TRes results only 5xx, 401, 403 and 404 stop here. Any other status, such as
                // 400 or 409, goes on to deserialization of its body just like a 2xx response.
                if (errorResult != null) return errorResult;

                var contentString = await response.Content.ReadAsStringAsync();
                try
                {
                    var value = JsonConvert.DeserializeObject<TRes>(contentString, _jsonSerializerOptions);
                    // A null result, for example from a body that is the JSON literal null,
                    // becomes DeserializationError with at most 200 characters of the body in the
                    // message. For a value-type TRes this check never fires.
                    if (value == null) return ApiResult<TRes>.Fail(ApiErrorCode.DeserializationError, message: $"Не удалось десериализовать ответ: {TruncateContent(contentString)}");
                    return ApiResult<TRes>.Success(value);
                }
                catch (JsonException jex)
                {
                    return ApiResult<TRes>.Fail(ApiErrorCode.DeserializationError, message: $"Ошибка JSON: {jex.Message}. Контент: {TruncateContent(contentString)}");
                }
            }
            catch (HttpRequestException httpEx)
            {
                return ApiResult<TRes>.Fail(ApiErrorCode.NetworkError, message: $"Ошибка сети: {httpEx.Message}");
            }
            catch (TaskCanceledException) when (!ct.IsCancellationRequested)
            {
                return ApiResult<TRes>.Fail(ApiErrorCode.Timeout, message: "Превышено время ожидания ответа");
            }
            catch (TaskCanceledException)
            {
                return ApiResult<TRes>.Fail(ApiErrorCode.Timeout, message: "Запрос отменён");
            }
            catch (Exception ex)
            {
                return ApiResult<TRes>.Fail(ApiErrorCode.Unknown, message: $"Неизвестная ошибка: {ex.Message}");
            }
        }

        /// <summary>
        /// Same flow and exception mapping as the typed version, without reading the body.
        /// </summary>
        private async Task<ApiResult> ExecuteAsync(Func<Task<HttpResponseMessage>> requestFunc, CancellationToken ct)
        {
            try
            {
                using var response = await requestFunc();
                var errorResult = CheckForErrors(response);
                if (errorResult != null) return errorResult;

                return ApiResult.Success();  
            }
            catch (HttpRequestException httpEx)
            {
                return ApiResult.Fail(ApiErrorCode.NetworkError, message: $"Ошибка сети: {httpEx.Message}");
            }
            catch (TaskCanceledException) when (!ct.IsCancellationRequested)
            {
                return ApiResult.Fail(ApiErrorCode.Timeout, message: "Превышено время ожидания ответа");
            }
            catch (TaskCanceledException)
            {
                return ApiResult.Fail(ApiErrorCode.Timeout, message: "Запрос отменён");
            }
            catch (Exception ex)
            {
                return ApiResult.Fail(ApiErrorCode.Unknown, message: $"Неизвестная ошибка: {ex.Message}");
            }
        }

        /// <summary>
        /// Checks run in this order, so a 503 yields ServerError with HttpStatusCode 503 and a 401
        /// yields Unauthorized; null tells the caller to continue.
        /// </summary>
        private ApiResult<TRes> CheckForErrors<TRes>(HttpResponseMessage response)
        {
            var statusCode = response.StatusCode;

            if ((int)statusCode >= 500)
                return ApiResult<TRes>.Fail(ApiErrorCode.ServerError, message: $"Сервер вернул ошибку {(int)statusCode}", httpStatusCode: statusCode);

            if (statusCode == System.Net.HttpStatusCode.Unauthorized)
                return ApiResult<TRes>.Fail(ApiErrorCode.Unauthorized, message: "Не авторизован", httpStatusCode: statusCode);

            if (statusCode == System.Net.HttpStatusCode.Forbidden)
                return ApiResult<TRes>.Fail(ApiErrorCode.Forbidden, message: "Доступ запрещён", httpStatusCode: statusCode);

            if (statusCode == System.Net.HttpStatusCode.NotFound)
                return ApiResult<TRes>.Fail(ApiErrorCode.NotFound, message: "Ресурс не найден", httpStatusCode: statusCode);

            return null;
        }

        private ApiResult CheckForErrors(HttpResponseMessage response)
        {
            var statusCode = response.StatusCode;

            if ((int)statusCode >= 500)
                return ApiResult.Fail(ApiErrorCode.ServerError, message: $"Сервер вернул ошибку {(int)statusCode}", httpStatusCode: statusCode);

            if (statusCode == System.Net.HttpStatusCode.Unauthorized)
                return ApiResult.Fail(ApiErrorCode.Unauthorized, message: "Не авторизован", httpStatusCode: statusCode);

            if (statusCode == System.Net.HttpStatusCode.Forbidden)
                return ApiResult.Fail(ApiErrorCode.Forbidden, message: "Доступ запрещён", httpStatusCode: statusCode);

            if (statusCode == System.Net.HttpStatusCode.NotFound)
                return ApiResult.Fail(ApiErrorCode.NotFound, message: "Ресурс не найден", httpStatusCode: statusCode);

            // Unlike the typed check, every remaining 4xx fails here; for example, 400 or 429
            // becomes Unknown with its status code, and anything below 400 returns null.
            if ((int)statusCode >= 400)
                return ApiResult.Fail(ApiErrorCode.Unknown, message: $"Сервер отклонил запрос: {(int)statusCode}", httpStatusCode: statusCode);

            return null;
        }

        private HttpContent GetJsonContent<T>(T data)
        {
            // UTF-8 JSON with content type application/json; a null body serializes to the JSON
            // literal null.
            return new StringContent(JsonConvert.SerializeObject(data, _jsonSerializerOptions), Encoding.UTF8, "application/json");
        }
        /// <summary>
        /// Keeps error messages short: a 250-character body becomes its first 200 characters plus
        /// three dots, 203 in all, and null or empty gives a fixed placeholder.
        /// </summary>
        private static string TruncateContent(string content, int maxLength = 200)
        {
            if (string.IsNullOrEmpty(content)) return "(пусто)";
            if (content.Length <= maxLength) return content;
            return content.Substring(0, maxLength) + "...";
        }
        /// <summary>
        /// Hook for derived clients to change serializer settings; the base version keeps
        /// Newtonsoft's defaults.
        /// </summary>
        protected virtual void SetOptions(JsonSerializerSettings jsonSerializerOptions)
        {

        }
    }
}
