/*
 * Reply of the external table call, with snake_case fields mapped by Newtonsoft. The service
 * treats an error with a nonzero code as failure and needs a non-blank long_url.
 */
using Newtonsoft.Json;

namespace Evnovik.Integration.Qrchik.Models;

public class QrchikExternalTableResponse
{
    [JsonProperty("payload")]
    public QrchikExternalTablePayload? Payload { get; set; }

    [JsonProperty("error")]
    public QrchikExternalError? Error { get; set; }
}

public class QrchikExternalTablePayload
{
    [JsonProperty("long_url")]
    public string LongUrl { get; set; }

    [JsonProperty("short_url")]
    public string? ShortUrl { get; set; }
}

public class QrchikExternalError
{
    [JsonProperty("code")]
    public int Code { get; set; }

    [JsonProperty("message")]
    public string? Message { get; set; }
}
