using System.Threading.Tasks;
using TelviDor.Shared.Services;
using TelviDor.WebApi.Services;
using Microsoft.AspNetCore.Http;

namespace TelviDor.WebApi.Middlewares
{
    /// <summary>
    /// Asks for the call-centre WebSocket subscription on each request when the server is a call
    /// centre or food point (the service subscribes once). Otherwise it only passes the request on.
    /// </summary>
    public class CallCenterActivationMiddleware : IMiddleware
    {
        public bool Activate { get; set; }
        
        private readonly IRequestCallCenterService _requestCallCenterService;

        public CallCenterActivationMiddleware(IRequestCallCenterService requestCallCenterService,
            IRegEditValueProvider regEditValueProvider)
        {
            // Read once when the middleware is constructed, not on each request.
            Activate = regEditValueProvider.IsCallCenter || regEditValueProvider.IsFoodPoint;
            _requestCallCenterService = requestCallCenterService;
        }

        public async Task InvokeAsync(HttpContext context, RequestDelegate next)
        {
            if (Activate)
            {
                _requestCallCenterService.SubscribeWebSocketMessages();
            }

            // The rest of the pipeline runs whether or not the middleware is activated.
            await next(context);
        }
    }
}
