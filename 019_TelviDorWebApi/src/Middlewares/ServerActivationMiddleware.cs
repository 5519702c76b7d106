/*
 * Blocks requests while the server's activation is expired, using the activation state cached by
 * the activation service. Three exact paths bypass the check: the hello path and two under
 * /api/v1/magic. Server state can therefore still be queried and the key rechecked while expired.
 * For an expired server, a worker login gets a JSON 400 with the license-expired result. Any other
 * path throws ServerTimeActivationExpiredException instead of writing a response.
 */
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using TelviDor.WebApi.Infrastructure;
using TelviDor.WebApi.Services.Activation;
using Microsoft.AspNetCore.Http;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Middlewares
{
    public class ServerActivationMiddleware : IMiddleware
    {
        private readonly IServerActivationService _serverActivationService;

        public ServerActivationMiddleware(IServerActivationService serverActivationService)
        {
            _serverActivationService = serverActivationService;
        }
        public async Task InvokeAsync(HttpContext context,RequestDelegate next)
        {
            if(context.Request.Path.HasValue)
            {
                // Exact, case-sensitive comparison, so "/hello/" or "/Hello" does not bypass the
                // check.
                if (context.Request.Path.Value == @"/hello" ||
                    context.Request.Path.Value == @"/api/v1/magic/server-state"
                    || context.Request.Path.Value == @"/api/v1/magic/recheck-key")
                {
                    await next?.Invoke(context);
                    return;
                }
            }
            // The first read of ServerActivation loads and decrypts the locally stored expiry, so
            // the first non-bypassed request pays that cost.
            var activation = _serverActivationService.ServerActivation;
            if (activation == null)
            {
                throw new ServerTimeActivationExpiredException("model is null");
            }
            if (activation.ServerAcivationExpired == ServerActivationExpired.Expired)
            {
                if (context.Request.Path.HasValue)
                {
                    // A substring test rather than equality, so any path containing this fragment,
                    // for example with a trailing slash, gets the 400.
                    if (context.Request.Path.Value.Contains("/api/v1/worker/login"))
                    {
                        context.Response.ContentType = "application/json";
                        context.Response.StatusCode = 400;
                        await context.Response.WriteAsJsonAsync(Result.CreateFail(TelviDor.Shared.Constants.LicenseExpired,null));
                        return;
                    }
                }
                throw new ServerTimeActivationExpiredException(activation.ErrorMessage);
            }
            else
            {
                // Any state other than Expired passes through, including Active and the
                // additional-day state.
                await next?.Invoke(context);
            }            
        }
    }
}
