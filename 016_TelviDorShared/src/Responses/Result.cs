/*
 * Carries the outcome of a call as plain data: a success flag, message, error code and optional
 * detail, with a typed Value in Result<T> and extra ErrorData in ResultWithError. Static factories
 * build each shape, and subclasses hide the base factories with new so that the returned type
 * matches the class they are called on.
 */
namespace TelviDor.Shared.Responses
{
    /// <summary>
    /// Answer of a service or controller call; ErrorCode holds one of the Constants codes (0 = none).
    /// Public setters so it round-trips through Newtonsoft.Json.
    /// </summary>
    public class Result : IResult
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public int ErrorCode { get; set; }
        public DetailerErrorResult ErrorDetail { get; set; }

        /// <summary>
        /// These are properties, not fields, so each read builds a new instance and a caller that
        /// changes one never affects another.
        /// </summary>
        public static Result Success => new Result { IsSuccess = true };
        public static Result Fail => new Result { IsSuccess = false };

        /// <summary>
        /// IsSuccess keeps its default of false, so every CreateFail factory yields a failure
        /// without setting it.
        /// </summary>
        public static Result CreateFail(string message) => new Result { Message = message };
        public static Result CreateFail(int errorCode, string message = null) => new Result { ErrorCode = errorCode, Message = message };
    }

    public class Result<T> : Result
    {
        public T Value { get; set; }

        public static Result<T> CreateSuccess(T value) => new Result<T> { IsSuccess = true, Value = value };
        public static new Result<T> CreateFail(string message) => new Result<T> { Message = message };
        /// <summary>
        /// A bare failure with ErrorCode 0, a null message and a default Value.
        /// </summary>
        public static Result<T> CreateFail() => new Result<T>();
        public static new Result<T> CreateFail(int errorCode, string message = null) => new Result<T> { ErrorCode = errorCode, Message = message };
        /// <summary>
        /// Generic so that a plain null second argument binds to the message overload.
        /// </summary>
        public static Result<T> CreateFail<TDetail>(int errorCode, TDetail errorDetail) where TDetail : DetailerErrorResult
            => new Result<T> { ErrorCode = errorCode, ErrorDetail = errorDetail };
        /// <summary>
        /// Failure that still carries a value, e.g. the current state the caller may show.
        /// </summary>
        public static Result<T> CreateFail(T value, int errorCode, object message)
            => new Result<T> { Value = value, ErrorCode = errorCode, Message = message?.ToString() };
    }

    /// <summary>
    /// Adds a typed ErrorData payload to a failure; the three-argument CreateFail is the only
    /// factory that sets it.
    /// </summary>
    public class ResultWithError<TValue, TError> : Result<TValue>
    {
        public TError ErrorData { get; set; }

        public static new ResultWithError<TValue, TError> CreateSuccess(TValue value) => new ResultWithError<TValue, TError> { IsSuccess = true, Value = value };
        public static new ResultWithError<TValue, TError> CreateFail(int errorCode, string message = null)
            => new ResultWithError<TValue, TError> { ErrorCode = errorCode, Message = message };
        public static ResultWithError<TValue, TError> CreateFail(int errorCode, string message, TError errorData)
            => new ResultWithError<TValue, TError> { ErrorCode = errorCode, Message = message, ErrorData = errorData };
    }

    public class DetailerErrorResult
    {
        /// <summary>
        /// With both constructors public, Newtonsoft.Json uses this parameterless one and then
        /// fills Code and Details through their setters.
        /// </summary>
        public DetailerErrorResult()
        {
        }

        public DetailerErrorResult(string code, string details)
        {
            Code = code;
            Details = details;
        }

        public string Code { get; set; }
        public string Details { get; set; }
    }
}
