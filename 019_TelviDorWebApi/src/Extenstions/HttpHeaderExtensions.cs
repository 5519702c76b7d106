/*
 * Reads the worker id, printer name and terminal token from custom request headers.
 */
using Microsoft.AspNetCore.Http;

namespace TelviDor.WebApi.Extenstions
{
    public static class HttpHeaderExtensions
    {
        public static int GetWorkerId(this HttpRequest request)
        {
            var workerId = request.Headers["worker-id"];
            // Throws when the header is absent or does not hold a single integer.
            return int.Parse(workerId);
        }

        public static string? GetPrinterName(this HttpRequest request)
        {
            // The cast yields null when the header is absent and joins several values with commas.
            return (string?)request.Headers["printer-name"];
        }

        public static string? GetTerminalToken(this HttpRequest request)
        {
            // The header is looked up by the key terminal-id, and null is returned when it is
            // absent.
            return request.Headers.TryGetValue("terminal-id", out var token) ? (string?)token : default;
        }
    }
}
