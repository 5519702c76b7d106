/*
 * Outcome of one HTTP call: a success flag and, on failure, an error category, an optional numeric
 * code, a message and the HTTP status; the generic form adds a value. Build results through the
 * factories. A bare new instance reads as failed, since IsSuccess starts false.
 */
using System.Net;

namespace Evnovik.Integration
{
    public class ApiResult
    {
        public bool IsSuccess { get; set; } = false;
        public ApiErrorCode ApiErrorCode { get; set; }
        /// <summary>
        /// Stays 0 unless a caller passes a code, as the Tilla and Yumio services do with the error
        /// code from a server envelope.
        /// </summary>
        public int ErrorCode { get; set; }
        public string Message { get; set; }
        public HttpStatusCode? HttpStatusCode { get; set; }

        public static ApiResult Success()
        {
            return new ApiResult { IsSuccess = true };
        }

        public static ApiResult Fail(ApiErrorCode apiErrorCode, int errorCode = 0, string message = null, HttpStatusCode? httpStatusCode = null)
        {
            return new ApiResult
            {
                IsSuccess = false,
                ApiErrorCode = apiErrorCode,
                Message = message,
                HttpStatusCode = httpStatusCode,
                ErrorCode = errorCode
            };
        }
    }

    public class ApiResult<T> : ApiResult
    {
        public T Value { get; set; }

        public static ApiResult<T> Success(T value)
        {
            return new ApiResult<T> { IsSuccess = true, Value = value };
        }

        public static new ApiResult<T> Fail(ApiErrorCode apiErrorCode, int errorCode = 0, string message = null, HttpStatusCode? httpStatusCode = null)
        {
            return new ApiResult<T>
            {
                IsSuccess = false,
                ApiErrorCode = apiErrorCode,
                Message = message,
                HttpStatusCode = httpStatusCode,
                ErrorCode = errorCode
            };
        }
    }
}
