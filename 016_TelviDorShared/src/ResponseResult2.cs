/*
 * Result types whose success is derived only from the error text; the generic variant adds a
 * payload.
 */
using Newtonsoft.Json;

namespace TelviDor.Shared;

public class ResponseResult2 : IResponseResult
{
    public string Error { get; set; }
    /// <summary>
    /// Any non-empty error, even whitespace, means failure; a null or empty error means success.
    /// </summary>
    public bool IsSuccess => string.IsNullOrEmpty(Error);
    public static ResponseResult2 CreateSuccess() => new ResponseResult2();
    public static ResponseResult2 CreateError(string error) => new ResponseResult2 { Error = error };
}

public class ResponseResult2<T> : ResponseResult2
{
    public T Data { get; set; }
    public static ResponseResult2<T> CreateSuccess(T result) => new ResponseResult2<T> { Data = result };
    /// <summary>
    /// Hides the base factory so callers get the typed result; Data keeps its default value.
    /// </summary>
    public static new ResponseResult2<T> CreateError(string error) => new ResponseResult2<T> { Error = error };
}
