/*
 * Client for the Tilla endpoints on the cloud client: it looks up a customer by QR data or code,
 * redeems points, and reverses a redemption. Each call posts a JSON request and unwraps two
 * layers. The first is the transport result from GenericApiClient; the second is the server's
 * envelope with its own success flag, error text, code and data. A failure at either layer returns
 * a failed ApiResult of the payload type, so callers handle a single result.
 */
using Evnovik.Integration.Tilla.Models;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Evnovik.Integration.Tilla
{
    internal class TillaApiService : GenericApiClient, ITillaApiService
    {
        private const string LookupEndpoint = "api/v1/desktop/tilla/lookup";
        private const string RedemptionsEndpoint = "api/v1/desktop/tilla/redeem";
        private const string ReverseEndpoint = "api/v1/desktop/tilla/reverse";

        public TillaApiService(System.Net.Http.IHttpClientFactory clientFactory)
            : base(clientFactory, "WebEvnovik")
        {
        }

        /// <summary>
        /// customerCode is optional; the identifier carries it next to qrData and leaves it null
        /// when not given.
        /// </summary>
        public async Task<ApiResult<TillaLookupData>> LookupAsync(string merchantInn, string qrData, string customerCode = null, CancellationToken ct = default)
        {
            var request = new TillaLookupRequest
            {
                MerchantInn = merchantInn,
                Customer = new TillaCustomerIdentifier
                {
                    QrData = qrData,
                    Code = customerCode
                }
            };

            var apiResult = await PostAsync<TillaApiResult<TillaLookupData>, TillaLookupRequest>(LookupEndpoint, request, ct);

            // The failed result can't be returned as is, because its type is ApiResult of the
            // envelope, so its category, code, message and status are copied field by field.
            if (!apiResult.IsSuccess)
                return ApiResult<TillaLookupData>.Fail(apiResult.ApiErrorCode, apiResult.ErrorCode, apiResult.Message, apiResult.HttpStatusCode);

            // Non-null here, because a null deserialized envelope has already returned
            // DeserializationError.
            var tillaResult = apiResult.Value!;
            if (!tillaResult.Success)
            {
                // An envelope failure is reported as BadRequest so that the mapper keeps the
                // envelope's ErrorCode; HttpStatusCode stays null because the HTTP exchange itself
                // succeeded.
                return ApiResult<TillaLookupData>.Fail(ApiErrorCode.BadRequest, tillaResult.ErrorCode, tillaResult.Error);
            }

            return ApiResult<TillaLookupData>.Success(tillaResult.Data!);
        }

        public async Task<ApiResult<TillaRedemptionData>> RedeemAsync(string merchantInn, string qrData, string customerCode, int pointsToRedeem, string idempotencyKey, CancellationToken ct = default)
        {
            var request = new TillaRedemptionRequest
            {
                MerchantInn = merchantInn,
                Customer = new TillaCustomerIdentifier
                {
                    QrData = qrData,
                    Code = customerCode
                },
                PointsToRedeem = pointsToRedeem,
                IdempotencyKey = idempotencyKey
            };

            // Posts to the redeem endpoint, with pointsToRedeem and idempotencyKey in the body
            // next to the customer identifier.
            var apiResult = await PostAsync<TillaApiResult<TillaRedemptionData>, TillaRedemptionRequest>(RedemptionsEndpoint, request, ct);

            if (!apiResult.IsSuccess)
                return ApiResult<TillaRedemptionData>.Fail(apiResult.ApiErrorCode, apiResult.ErrorCode, apiResult.Message, apiResult.HttpStatusCode);

            var tillaResult = apiResult.Value!;
            if (!tillaResult.Success)
            {
                return ApiResult<TillaRedemptionData>.Fail(ApiErrorCode.BadRequest, tillaResult.ErrorCode, tillaResult.Error);
            }

            return ApiResult<TillaRedemptionData>.Success(tillaResult.Data!);
        }

        public async Task<ApiResult<TillaReversalData>> ReverseAsync(string redemptionId, string idempotencyKey, string reason = null, CancellationToken ct = default)
        {
            var request = new TillaReversalRequest
            {
                Reason = reason,
                IdempotencyKey = idempotencyKey,
            };

            // The redemption id goes into the path as given, and the body holds only the reason
            // and the key.
            var endpoint = $"api/v1/desktop/tilla/reverse/{redemptionId}";

            var apiResult = await PostAsync<TillaApiResult<TillaReversalData>, TillaReversalRequest>(endpoint, request, ct);

            if (!apiResult.IsSuccess)
                return ApiResult<TillaReversalData>.Fail(apiResult.ApiErrorCode, apiResult.ErrorCode, apiResult.Message, apiResult.HttpStatusCode);

            var tillaResult = apiResult.Value!;
            if (!tillaResult.Success)
            {
                return ApiResult<TillaReversalData>.Fail(ApiErrorCode.BadRequest, tillaResult.ErrorCode, tillaResult.Error);
            }

            return ApiResult<TillaReversalData>.Success(tillaResult.Data!);
        }
    }
}
