/*
 * Result envelopes for API calls: a base with Error, ErrorCode and Success, a subclass that adds a
 * value, and another that adds a value plus typed error data. Instances come from static
 * factories. CreateSuccess sets Success to true, while every CreateError leaves it at its default
 * of false. Callers should therefore test Success, since an error result can still have a null
 * Error.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class ResponseResult
    {
        public string Error { get; set; }
        
        public int ErrorCode { get; set; }
        
        public bool Success { get; set; }

        public static ResponseResult CreateSuccess()
        {
            return new ResponseResult {Success = true};
        }
        
        public static ResponseResult CreateError(string error)
        {
            return new ResponseResult {Error = error};
        }

        /// <summary>
        /// The other overload leaves ErrorCode at 0, so a code of 0 looks the same as no code.
        /// </summary>
        public static ResponseResult CreateError(string error, int errorCode)
        {
            return new ResponseResult {Error = error, ErrorCode = errorCode};
        }
    }
    
    /// <summary>
    /// Value is mutable here; the CreateError factories leave it at default(T).
    /// </summary>
    public class ResponseResult<T> : ResponseResult
    {
        public T Value { get; set; }
        
        /// <summary>
        /// Only hides the base factory by name. A call to ResponseResult&lt;T&gt;.CreateSuccess()
        /// with no argument still resolves to the inherited parameterless method and returns a
        /// plain ResponseResult with no Value.
        /// </summary>
        public static ResponseResult<T> CreateSuccess(T result)
        {
            return new ResponseResult<T> {Value = result, Success = true};
        }
        
        public static ResponseResult<T> CreateError(string error, int errorCode)
        {
            return new ResponseResult<T> {Error = error, ErrorCode = errorCode};
        }

        /// <summary>
        /// Because the argument defaults to null, CreateError() yields a failure with no message at
        /// all.
        /// </summary>
        public static ResponseResult<T> CreateError(string error = null)
        {
            return new ResponseResult<T> {Error = error};
        }
    }
    
    public class ResponseResult<TValue, TError> : ResponseResult
    {
        /// <summary>
        /// Init-only, unlike in ResponseResult&lt;T&gt;, so Value can be set only in an object
        /// initializer such as those in the factories.
        /// </summary>
        public TValue Value { get; init; }
        
        public TError ErrorData { get; set; }
        
        /// <summary>
        /// Success is set to true here, as for the other envelope types.
        /// </summary>
        public static ResponseResult<TValue, TError> CreateSuccess(TValue result)
        {
            return new ResponseResult<TValue, TError>() {Value = result, Success = true};
        }

        public static ResponseResult<TValue, TError> CreateError(string error)
        {
            return new ResponseResult<TValue, TError>() {Error = error};
        }

        /// <summary>
        /// No factory of this type sets ErrorCode; structured detail goes into ErrorData instead.
        /// </summary>
        public static ResponseResult<TValue, TError> CreateError(string error, TError errorData)
        {
            return new ResponseResult<TValue, TError>() {ErrorData = errorData, Error = error};
        }
    }
}
