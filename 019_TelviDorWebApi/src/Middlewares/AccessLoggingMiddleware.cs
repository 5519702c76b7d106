/*
 * Times each request through the rest of the pipeline and writes one structured access-log line
 * for it. Method, path, query, client IP, user agent and referrer are read before the next
 * delegate runs. Status code and elapsed time are read afterwards, inside a finally block, so a
 * line is still written when a later component throws.
 */
using System.Diagnostics;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.Middlewares
{
    public class AccessLoggingMiddleware
    {
        private readonly RequestDelegate _next;
        private readonly ILogger<AccessLoggingMiddleware> _logger;
        public AccessLoggingMiddleware(RequestDelegate next, ILogger<AccessLoggingMiddleware> logger)
        {
            _next = next;
            _logger = logger;
        }
        public async Task Invoke(HttpContext context)
        {
            var stopwatch = Stopwatch.StartNew();

            var requestMethod = context.Request.Method;
            var requestPath = context.Request.Path;
            var requestQueryString = context.Request.QueryString;
            // RemoteIpAddress may be null, and then the logged client IP is null.
            var clientIpAddress = context.Connection.RemoteIpAddress?.ToString();
            var userAgent = context.Request.Headers["User-Agent"].ToString();
            var referrer = context.Request.Headers["Referer"].ToString();

            try
            {
                await _next(context);
            }
            finally
            {
                stopwatch.Stop();
                // If next threw before any status was set, this reads whatever status the response
                // holds at that moment, normally its default.
                var statusCode = context.Response.StatusCode;
                var elapsedMs = stopwatch.ElapsedMilliseconds;

                // A missing header gives an empty string from ToString, so an absent User-Agent or
                // Referer is logged as "-".
                _logger.LogInformation(
                    "Access Log: {ClientIpAddress} {RequestMethod} {RequestPath}{RequestQueryString} {StatusCode} {ElapsedMs}ms \"{UserAgent}\" \"{Referrer}\"",
                    clientIpAddress, requestMethod, requestPath, requestQueryString, statusCode, elapsedMs,
                    string.IsNullOrEmpty(userAgent) ? "-" : userAgent,
                    string.IsNullOrEmpty(referrer) ? "-" : referrer);
            }
        }
    }
}
