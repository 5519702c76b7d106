/*
 * Builds the call-center WebSocket address from the URL given by the value provider, and re-raises
 * every received message through OnMessageReceivedEvent for subscribers.
 */
using TelviDor.Shared.Services;
using TelviDor.WebApi.Services.WebSocket.Client;
using Microsoft.Extensions.Logging;
using System;
using Websocket.Client;

namespace TelviDor.WebApi.Services
{
    public class WebSocketClientProvider : WebSocketClientProviderBase
    {
        private string WebSocketAddress => CreateWebsocketUrl();
        public event Action<ResponseMessage> OnMessageReceivedEvent;
        public WebSocketClientProvider(IRegEditValueProvider regEditValueProvider, ILogger<WebSocketClientProvider> logger) : base(regEditValueProvider, logger) { }
        /// <summary>
        /// Key comes from the base class and is appended after the socket-server path, followed by
        /// a trailing slash.
        /// </summary>
        public override Uri CreateWebsocketUri() => new(WebSocketAddress + Key + "/");
        public override void OnMessageReceivedHandler(ResponseMessage responseMessage) => OnMessageReceivedEvent?.Invoke(responseMessage);
        public override string CreateWebsocketUrl()
        {
            var serverUrl = _regEditValueProvider.GetCallCenterUrl();
            return serverUrl == null ? string.Empty : serverUrl.Replace("http", "ws").Replace("https", "wss") + "ws/socket-server/";
        }
    }
}
