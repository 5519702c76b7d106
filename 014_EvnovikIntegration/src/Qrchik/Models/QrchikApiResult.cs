/*
 * Response envelope that Newtonsoft maps from the success, errorMessage and data JSON fields; the
 * generic form adds the typed payload.
 */
using Newtonsoft.Json;

namespace Evnovik.Integration.Qrchik.Models;

public class QrchikApiResult
{
    [JsonProperty("success")]
    public bool Success { get; init; }

    [JsonProperty("errorMessage")]
    public string? Error { get; init; }
}

public class QrchikApiResult<T> : QrchikApiResult
{
    [JsonProperty("data")]
    public T? Value { get; init; }
}
