/*
 * Rejects requests whose version-number header does not satisfy the recommended client build
 * version, which is read once from the registry provider at construction. The check runs only when
 * the validate_version setting is true and a recommended version exists; otherwise every request
 * passes. Paths containing magic, hello, /socket or /common always pass. A failing client gets 403
 * with a ClientVersionInvalid result that carries the recommended version. The header value
 * "mobile" is accepted whatever the recommended version is.
 */
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using TelviDor.Shared.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Middlewares
{
    public class VersionControlMiddleware : IMiddleware
    {
        private readonly ILogger<VersionControlMiddleware> _logger;
        public string RecommendedVersion { get; }
        public bool ValidateVersion { get; set; }
        public VersionControlMiddleware(IRegEditValueProvider regEditValueProvider
            , ILogger<VersionControlMiddleware> logger
            ,IConfiguration configuration)
        {
            this.RecommendedVersion = regEditValueProvider.GetRecommenedClientBuildVersion();
            var validationVersionSection = configuration.GetSection("validate_version");
            if (validationVersionSection.Exists())
            {
                // bool.Parse accepts only true or false, ignoring case, so any other value fails
                // construction; a missing section leaves ValidateVersion false.
                this.ValidateVersion = bool.Parse(validationVersionSection.Value);
            }
            _logger = logger;
        }

        public async Task InvokeAsync(HttpContext context, RequestDelegate next)
        {
            if (ValidateVersion && !string.IsNullOrWhiteSpace(RecommendedVersion))
            {
                // These are substring tests, so a path such as "/api/v1/commonx" or any path
                // containing "hello" also skips the version check.
                if (context.Request.Path.Value.Contains("magic") ||
                    context.Request.Path.Value.Contains("hello") ||
                    context.Request.Path.Value.Contains("/socket") ||
                    context.Request.Path.Value.Contains("/common"))
                {
                    await next.Invoke(context);
                    return;
                }
            }
            else
            {
                await next.Invoke(context);
                return;
            }
            // A missing header yields empty StringValues, which converts to a null string, so
            // IsNullOrWhiteSpace makes isValid false and the client gets 403.
            var versionNumber = context.Request.Headers["version-number"];
            var isValid = !string.IsNullOrWhiteSpace(versionNumber) &&
                VersionValidated(versionNumber.ToString());
            if (!isValid)
            {
                context.Response.ContentType = "application/json";
                context.Response.StatusCode = 403;
                await context.Response.WriteAsJsonAsync(Result.CreateFail(TelviDor.Shared.Constants.ClientVersionInvalid, RecommendedVersion));
            }
            else
            {
                await next.Invoke(context);
            }
            
        }

        private bool VersionValidated(string clientVersion)
        {
            // The version comparison rules live in BuildVersion.IsVersionValid; "mobile" is an
            // exact, case-sensitive exemption.
            return BuildVersion.IsVersionValid(RecommendedVersion, clientVersion) || clientVersion == "mobile";
        }
    }
}
