/*
 * Yumio response envelope; it counts as successful whenever Error is null or whitespace, whatever
 * ErrorCode holds.
 */
using System.Text.Json.Serialization;

namespace Evnovik.Integration.Yumio.Models
{
    public class YumioApiResult
    {
        public string Error { get; init; }
        public int ErrorCode { get; init; }

        public bool Success => string.IsNullOrWhiteSpace(Error);
    }

    public class YumioApiResult<T> : YumioApiResult
    {
        public T Value { get; init; }
    }
}
