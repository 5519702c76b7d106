/*
 * Client for the Yumio delivery endpoints on the cloud client: it prices a delivery and creates,
 * updates and cancels an order. Each call posts JSON and then checks two layers, the transport
 * result and the Yumio envelope. A non-empty Error in the envelope turns into a BadRequest failure
 * that carries the envelope's ErrorCode. Order ids travel in the query string.
 */
using Evnovik.Integration.Yumio.Models;
using System.Threading;
using System.Threading.Tasks;

namespace Evnovik.Integration.Yumio
{
    internal class YumioApiService : GenericApiClient, IYumioApiService
    {
        public YumioApiService(System.Net.Http.IHttpClientFactory clientFactory)
            : base(clientFactory, "WebEvnovik")
        {
        }

        public async Task<ApiResult> CancelOrder(int onlineOrderId, CancellationToken ct = default)
        {
            // There is no body: Newtonsoft serializes null to the literal null, which is posted as
            // application/json.
            var apiResult = await PostAsync<YumioApiResult, object>(
                endpoint: $"api/v1/desktop/yumio/cancel?onlineOrderId={onlineOrderId}",
                body: null,
                ct: ct
            );

            // Returned unchanged, because an ApiResult of the envelope type is still an ApiResult
            // and this method exposes no value.
            if (!apiResult.IsSuccess)
                return apiResult;

            // An error in the envelope is a refused cancellation.
            if (!apiResult.Value!.Success)
            {
                // HttpStatusCode is left null here, since the HTTP exchange itself succeeded.
                return ApiResult.Fail(ApiErrorCode.BadRequest, apiResult.Value.ErrorCode, apiResult.Value.Error);
            }

            return ApiResult.Success();
        }

        public async Task<ApiResult<YumioCreatedOrderResponse>> CreateOrder(YumioCreateOrderRequest request, CancellationToken ct = default)
        {
            var apiResult = await PostAsync<YumioApiResult<YumioCreatedOrderResponse>, YumioCreateOrderRequest>(
                endpoint: "api/v1/desktop/yumio/create",
                body: request,
                ct
            );

            // The transport failure is copied field by field, because its type is ApiResult of the
            // envelope rather than of the order.
            if (!apiResult.IsSuccess)
                return ApiResult<YumioCreatedOrderResponse>.Fail(apiResult.ApiErrorCode, apiResult.ErrorCode, apiResult.Message, apiResult.HttpStatusCode);

            // Can't be null, because ExecuteAsync already turns a null envelope into
            // DeserializationError.
            var yumioResult = apiResult.Value!;
            if (!yumioResult.Success)
            {
                return ApiResult<YumioCreatedOrderResponse>.Fail(ApiErrorCode.BadRequest, yumioResult.ErrorCode, yumioResult.Error);
            }

            return ApiResult<YumioCreatedOrderResponse>.Success(yumioResult.Value!);
        }

        /// <summary>
        /// Asks for a delivery price for the given address; a success carries a YumioEvalResponse.
        /// </summary>
        public async Task<ApiResult<YumioEvalResponse>> Eval(YumioEvalRequest request, CancellationToken ct = default)
        {
            var apiResult = await PostAsync<YumioApiResult<YumioEvalResponse>, YumioEvalRequest>(
                endpoint: "api/v1/desktop/yumio/evaluate",
                body: request,
                ct
            );

            if (!apiResult.IsSuccess)
                return ApiResult<YumioEvalResponse>.Fail(apiResult.ApiErrorCode, apiResult.ErrorCode, apiResult.Message, apiResult.HttpStatusCode);

            var yumioResult = apiResult.Value!;
            if (!yumioResult.Success)
            {
                return ApiResult<YumioEvalResponse>.Fail(ApiErrorCode.BadRequest, yumioResult.ErrorCode, yumioResult.Error);
            }

            return ApiResult<YumioEvalResponse>.Success(yumioResult.Value!);
        }

        /// <summary>
        /// Uses the same envelope and response types as CreateOrder; only the endpoint differs,
        /// with the order id in the query string.
        /// </summary>
        public async Task<ApiResult<YumioCreatedOrderResponse>> UpdateOrder(int onlineOrderId, YumioCreateOrderRequest request, CancellationToken ct = default)
        {
            var apiResult = await PostAsync<YumioApiResult<YumioCreatedOrderResponse>, YumioCreateOrderRequest>(
               endpoint: $"api/v1/desktop/yumio/update?onlineOrderId={onlineOrderId}",
               body: request!,
               ct
            );

            if (!apiResult.IsSuccess)
                return ApiResult<YumioCreatedOrderResponse>.Fail(apiResult.ApiErrorCode, apiResult.ErrorCode, apiResult.Message, apiResult.HttpStatusCode);

            var yumioResult = apiResult.Value!;
            if (!yumioResult.Success)
            {
                return ApiResult<YumioCreatedOrderResponse>.Fail(ApiErrorCode.BadRequest, yumioResult.ErrorCode, yumioResult.Error);
            }

            return ApiResult<YumioCreatedOrderResponse>.Success(yumioResult.Value!);
        }
    }
}
