/*
 * Numeric failure categories for API calls; None is zero and Unknown sits apart at 99.
 */
namespace Evnovik.Integration;

public enum ApiErrorCode
{
    None = 0,
    NetworkError = 1,
    Timeout = 2,
    ServerError = 3,
    Unauthorized = 4,
    Forbidden = 5,
    NotFound = 6,
    BadRequest = 7,
    DeserializationError = 8,
    Unknown = 99
}
