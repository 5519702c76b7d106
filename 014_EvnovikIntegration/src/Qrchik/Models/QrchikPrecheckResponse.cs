/*
 * Payment links handed to callers; LongUrl is non-blank on every success, while ShortUrl may be
 * null.
 */
namespace Evnovik.Integration.Qrchik.Models;

public class QrchikPrecheckResponse
{
    public string? LongUrl { get; set; }

    public string? ShortUrl { get; set; }
}
