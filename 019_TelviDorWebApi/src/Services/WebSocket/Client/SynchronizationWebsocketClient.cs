/*
 * Builds the websocket address for the synchronization link from the URL in the first
 * SynchronizationSetting row plus the server key. Every message the base class receives is passed
 * on to OnMessageReceivedEvent subscribers. The base class calls CreateWebsocketUri when it
 * initializes the connection, and that reads the setting through GetUrl.
 */
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using Websocket.Client;

namespace TelviDor.WebApi.Services.WebSocket.Client
{
    public class SynchronizationWebsocketClient : WebSocketClientProviderBase
    { 
        private readonly IServiceScopeFactory _serviceScopeFactory;

        /// <summary>
        /// Raised for every forwarded message, pong replies included.
        /// </summary>
        public event Action<ResponseMessage> OnMessageReceivedEvent;

        public SynchronizationWebsocketClient(IServiceScopeFactory serviceScopeFactory, 
            IRegEditValueProvider regEditValueProvider,
            ILogger<SynchronizationWebsocketClient> logger
            ) : base(regEditValueProvider, logger)
        {
            _serviceScopeFactory = serviceScopeFactory;
        }

        public override void OnMessageReceivedHandler(ResponseMessage responseMessage)
        {
            OnMessageReceivedEvent?.Invoke(responseMessage);
        }

        public override Uri CreateWebsocketUri()
        {
            return new Uri(CreateWebsocketUrl() + _regEditValueProvider.GetUniqueServerKeyValue() + "/");
        }

        public override string CreateWebsocketUrl()
        {
            var url = GetUrl();

            if (url == null)
            {
                return string.Empty;
            }

            return url.Replace("api/v1/", "").Replace("http", "ws").Replace("https","wss") + "ws/online/";
        }

        public string GetUrl()
        {
            // A new scope per call gives a short-lived DbContext, so the setting is read fresh
            // each time an address is built.
            using var scope = _serviceScopeFactory.CreateScope();
            using var _db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();
            var setting = _db.SynchronizationSetting.FirstOrDefault();

            return setting?.Url;
        }
    }
}
