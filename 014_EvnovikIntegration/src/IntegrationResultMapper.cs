/*
 * Extension helpers that turn an ApiResult into the shared Result types, collapsing ApiErrorCode
 * categories into the application's numeric error codes. On success the value is carried across.
 * On failure only the code is kept, except in ToErrorResult, which also passes the message.
 * ErrorCodeFromApiErrorCode is the one place where categories become codes.
 */
using TelviDor.Shared;
using TelviDor.Shared.Responses;
using System;

namespace Evnovik.Integration
{
    public static class IntegrationResultMapper
    {
        public static Result FromApiResult(this ApiResult apiResult)
        {
            if (apiResult == null) throw new ArgumentNullException("api result is null");
            if (apiResult.IsSuccess) return Result.Success;

            int errorCode = ErrorCodeFromApiErrorCode(apiResult);
            return Result.CreateFail(errorCode);
        }

        public static Result<T> FromApiResult<T>(this ApiResult<T> apiResult) 
        {
            if (apiResult == null) throw new ArgumentNullException("api result is null");
            if (apiResult.IsSuccess) return Result<T>.CreateSuccess(apiResult.Value);

            int errorCode = ErrorCodeFromApiErrorCode(apiResult);
            return Result<T>.CreateFail(errorCode);
        }

        /// <summary>
        /// For a call whose value type differs from T: only the outcome and error code are carried
        /// over.
        /// </summary>
        public static Result<T> FromApiResult<T>(this ApiResult apiResult)
        {
            if (apiResult == null) throw new ArgumentNullException("api result is null");
            // The value is default(T), which is null for reference types, because the source
            // carries no value.
            if (apiResult.IsSuccess) return Result<T>.CreateSuccess(default);

            return Result<T>.CreateFail(ErrorCodeFromApiErrorCode(apiResult));
        }

        public static Result<T> ToErrorResult<T>(ApiResult apiResult)
        {
            int errorCode = ErrorCodeFromApiErrorCode(apiResult);
            return Result<T>.CreateFail(errorCode,apiResult.Message);
        }

        public static int ErrorCodeFromApiErrorCode(ApiResult apiResult)
        {
            // Only BadRequest keeps the server's own number from ErrorCode, as set by the Tilla
            // and Yumio services from their envelopes. All remaining categories, for example
            // Unauthorized, NotFound or DeserializationError, become SomethingWentWrong.
            int errorCode = apiResult.ApiErrorCode switch
            {
                ApiErrorCode.NetworkError => Constants.NoInternetConnection,
                ApiErrorCode.Timeout => Constants.RequestTimeout,
                ApiErrorCode.ServerError => Constants.ExternalServerError,
                ApiErrorCode.BadRequest => apiResult.ErrorCode,
                _ => Constants.SomethingWentWrong,
            };
            return errorCode;
        }
    }
}
