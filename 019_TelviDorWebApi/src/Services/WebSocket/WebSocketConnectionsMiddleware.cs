using TelviDor.WebApi.Infrastructure;
using Microsoft.AspNetCore.Http;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.WebSocket
{
    /// <summary>
    /// Accepts raw WebSocket clients on its branch, keeps them in IWebSocketConnectionsService and
    /// hands their messages to IWebSocketServerHandler.
    /// </summary>
    public class WebSocketConnectionsMiddleware
    {
        private readonly WebSocketConnectionsOptions _options;
        private readonly IWebSocketConnectionsService _connectionsService;
        private readonly IWebSocketServerHandler _serverHandler;

        public WebSocketConnectionsMiddleware(RequestDelegate next, WebSocketConnectionsOptions options, IWebSocketConnectionsService connectionsService, IWebSocketServerHandler serverHandler)
        {
            _options = options;
            _connectionsService = connectionsService;
            _serverHandler = serverHandler;
        }

        public async Task Invoke(HttpContext context)
        {
            if (!context.WebSockets.IsWebSocketRequest)
            {
                context.Response.StatusCode = StatusCodes.Status400BadRequest;
                return;
            }

            var subProtocol = NegotiateSubProtocol(context.WebSockets.WebSocketRequestedProtocols);
            var webSocket = await context.WebSockets.AcceptWebSocketAsync(subProtocol?.SubProtocol);
            var connection = new WebSocketConnection(webSocket, subProtocol ?? _options.DefaultSubProtocol, _options.ReceivePayloadBufferSize);

            _connectionsService.AddConnection(connection);
            try
            {
                await connection.ReceiveMessagesUntilCloseAsync(message => _serverHandler.HandleMessage(message, connection));
            }
            finally
            {
                await _connectionsService.RemoveConnection(connection.Id);
            }
        }

        private ITextWebSocketSubprotocol NegotiateSubProtocol(IList<string> requestedSubProtocols)
        {
            return requestedSubProtocols
                .Select(requested => _options.SupportedSubProtocols.FirstOrDefault(s => s.SubProtocol == requested))
                .FirstOrDefault(s => s != null);
        }
    }
}
