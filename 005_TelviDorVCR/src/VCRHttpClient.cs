/*
 * Wraps the HttpClient that the device services share. It offers raw posts for the JSON and
 * form-based services and a result-returning post for the fiscal module API. PostEvnovikVcrAsync
 * builds a JSON body, posts it to a relative endpoint and passes the reply to ProcessResponse. Any
 * exception thrown along the way becomes a failed EvnovikVCRResult, so callers need no try/catch.
 * The services set the base address themselves through the exposed HttpClient property.
 */
using TelviDor.VCR.Models.Evnovik;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace TelviDor.VCR
{
    public class VCRHttpClient
    {
        public HttpClient HttpClient { get; }

        public VCRHttpClient(HttpClient httpClient)
        {
            HttpClient = httpClient;
        }

        public async Task<HttpResponseMessage> PostAsync(HttpContent content)
        {
            // An empty relative URI posts to the base address itself, which is how the EPOS and
            // Regos services reach their single endpoint.
            return await HttpClient.PostAsync("", content);
        }

        public async Task<HttpResponseMessage> PostAsync(string requestUri, HttpContent content)
        {
            return await HttpClient.PostAsync(requestUri, content);
        }

        public async Task<EvnovikVCRResult<T>> PostEvnovikVcrAsync<T>(string endpoint, object? data = null)
        {
            try
            {
                HttpContent content = null;

                if (data != null)
                {
                    content = new StringContent(
                        JsonConvert.SerializeObject(data),
                        System.Text.Encoding.UTF8,
                        "application/json");
                }
                else
                {
                    // With no data the request still carries a JSON content type, but with an
                    // empty body.
                    content = new StringContent(
                        "",
                        System.Text.Encoding.UTF8,
                        "application/json");
                }

                HttpResponseMessage response = await HttpClient.PostAsync(endpoint, content);

                return await ProcessResponse<T>(response);
            }
            catch (HttpRequestException e)
            {
                // Network failures, such as a refused connection, become HttpError carrying the
                // exception message.
                return EvnovikVCRResult<T>.Fail(
                    EvnovikVCRError.HttpError,
                    $"Ошибка сети: {e.Message}");
            }
            catch (TaskCanceledException)
            {
                // HttpClient reports a timeout as TaskCanceledException, which is also mapped to
                // HttpError.
                return EvnovikVCRResult<T>.Fail(
                    EvnovikVCRError.HttpError,
                    "Превышено время ожидания ответа от ФМ");
            }
            catch (Exception e)
            {
                // Any other exception, including one raised while reading the reply, becomes
                // UnknownError.
                return EvnovikVCRResult<T>.Fail(
                    EvnovikVCRError.UnknownError,
                    $"Неизвестная ошибка: {e.Message}");
            }
        }

        private async Task<EvnovikVCRResult<T>> ProcessResponse<T>(HttpResponseMessage response)
        {
            // A 500 fails at once without reading the body; every other status, 4xx included, is
            // parsed as the device's own result envelope.
            if (response.StatusCode == HttpStatusCode.InternalServerError)
            {
                return EvnovikVCRResult<T>.Fail(
                    EvnovikVCRError.UnknownError,
                    $"Что то пошло не так");
            }
            
            var contentString = await response.Content.ReadAsStringAsync();

            try
            {
                // The body must be a complete EvnovikVCRResult<T> JSON object, and its own fields
                // then decide success or failure.
                var result = JsonConvert.DeserializeObject<EvnovikVCRResult<T>>(contentString);
                return result;
            }
            catch (JsonException e)
            {
                return EvnovikVCRResult<T>.Fail(
                    EvnovikVCRError.JsonError,
                    $"Ошибка парсинга JSON: {e.Message}");
            }
        }
    }
}
