/*
 * Asks the external table service for a precheck payment link for an order. Settings are read
 * first, and the call stops with BadRequest if they are missing or inactive. It then builds a
 * fresh HttpClient from the host, timeout and token, and posts a JSON body with the organisation
 * id added. The reply is checked in layers: HTTP status, parse, error code, and finally a
 * non-blank long URL. Failures from building the client onward come back as an ApiResult rather
 * than being thrown.
 */
using System.Collections.Concurrent;
using System.Text;
using Evnovik.Integration.Qrchik.Models;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Evnovik.Integration.Qrchik;

internal class QrchikApiService : IQrchikApiService
{
    private const string PrecheckUrlEndpoint = "restaurant/external/table";

    private const string ApiKeyHeader = "Api-Key";

    private readonly IQrchikSettingsProvider _settingsProvider;
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly ILogger<QrchikApiService> _logger;

    public QrchikApiService(
        IQrchikSettingsProvider settingsProvider,
        IHttpClientFactory httpClientFactory,
        ILogger<QrchikApiService> logger)
    {
        _settingsProvider = settingsProvider;
        _httpClientFactory = httpClientFactory;
        _logger = logger;
    }

    public async Task<ApiResult<QrchikPrecheckResponse>> GetPrecheckUrlAsync(
        QrchikPrecheckRequest request,
        CancellationToken ct = default)
    {
        var settings = await _settingsProvider.GetSettingsAsync(ct);

        // Missing settings and inactive or hostless settings differ only in message: both are
        // BadRequest, and nothing is sent.
        if (settings == null)
        {
            return ApiResult<QrchikPrecheckResponse>.Fail(
                ApiErrorCode.BadRequest,
                message: "Qrchik settings not configured");
        }

        if (!settings.IsConfigured)
        {
            return ApiResult<QrchikPrecheckResponse>.Fail(
                ApiErrorCode.BadRequest,
                message: "Qrchik is disabled or HostUrl is not configured");
        }

        // The anonymous object fixes the JSON field names exactly as written here, independent of
        // the request class's property names.
        var qrchikRequest = new
        {
            orgId = settings.OrgId,
            hallTitle = request.HallTitle,
            tableNumber = request.TableNumber,
            tableSyncId = request.TableSyncId,
            orderSyncId = request.OrderSyncId,
            orderNumber = request.OrderNumber,
            orderAmount = request.OrderAmount,
            orderCreatedTime = request.OrderCreatedTime,
            waiterSyncId = request.WaiterSyncId,
            waiterName = request.WaiterName
        };

        try
        {
            // The client is disposed when this block ends, so each call gets its own headers and
            // timeout.
            using var client = CreateHttpClient(settings);

            var json = JsonConvert.SerializeObject(qrchikRequest);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            
            _logger.LogInformation("Qrchik table request Json: {Json}", qrchikRequest);

            var response = await client.PostAsync(PrecheckUrlEndpoint, content, ct);
            var responseBody = await response.Content.ReadAsStringAsync();
            
            // Any non-2xx reply, including 4xx, becomes ServerError with the status kept; the body
            // goes only to the log.
            if (!response.IsSuccessStatusCode)
            {
                _logger.LogWarning(
                    "Qrchik API error: {StatusCode}, Content: {Content}",
                    response.StatusCode, responseBody);

                return ApiResult<QrchikPrecheckResponse>.Fail(
                    ApiErrorCode.ServerError,
                    message: $"Qrchik API returned {(int)response.StatusCode}",
                    httpStatusCode: response.StatusCode);
            }

            // An empty body deserializes to null and is reported as DeserializationError.
            // Malformed JSON throws instead and ends in the Unknown branch.
            var external = JsonConvert.DeserializeObject<QrchikExternalTableResponse>(responseBody);

            if (external == null)
            {
                return ApiResult<QrchikPrecheckResponse>.Fail(
                    ApiErrorCode.DeserializationError,
                    message: "Failed to deserialize Qrchik response");
            }

            // An error object with Code 0 counts as no error, so a reply with error code 0 and a
            // payload still succeeds.
            if (external.Error != null && external.Error.Code != 0)
            {
                return ApiResult<QrchikPrecheckResponse>.Fail(
                    ApiErrorCode.BadRequest,
                    message: external.Error.Message);
            }

            if (external.Payload == null || string.IsNullOrWhiteSpace(external.Payload.LongUrl))
            {
                return ApiResult<QrchikPrecheckResponse>.Fail(
                    ApiErrorCode.DeserializationError,
                    message: "Qrchik response has no payment url");
            }

            return ApiResult<QrchikPrecheckResponse>.Success(new QrchikPrecheckResponse
            {
                LongUrl = external.Payload.LongUrl,
                ShortUrl = external.Payload.ShortUrl
            });
        }
        catch (HttpRequestException ex)
        {
            _logger.LogError(ex, "Qrchik API network error");
            return ApiResult<QrchikPrecheckResponse>.Fail(
                ApiErrorCode.NetworkError,
                message: $"Network error: {ex.Message}");
        }
        catch (TaskCanceledException) when (!ct.IsCancellationRequested)
        {
            _logger.LogWarning("Qrchik API timeout");
            return ApiResult<QrchikPrecheckResponse>.Fail(
                ApiErrorCode.Timeout,
                message: "Request timeout");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Qrchik API unknown error");
            return ApiResult<QrchikPrecheckResponse>.Fail(
                ApiErrorCode.Unknown,
                message: ex.Message);
        }
    }

    private HttpClient CreateHttpClient(QrchikSettings settings)
    {
        var client = _httpClientFactory.CreateClient();

        var baseUrl = settings.HostUrl.TrimEnd('/') + "/";
        client.BaseAddress = new Uri(baseUrl);
        client.Timeout = TimeSpan.FromSeconds(settings.GetTimeoutSeconds());

        // A blank token sends no Api-Key header at all, rather than an empty one.
        if (!string.IsNullOrWhiteSpace(settings.Token))
        {
            client.DefaultRequestHeaders.Add(ApiKeyHeader, settings.Token);
        }

        return client;
    }
}
