/*
 * Starts a websocket client when this installation is a call center or a food point and
 * configuration enables websockets. The constructor decides CanUseWebSocket once, from the
 * UseWebsockets setting combined with the role flags. ExecuteAsync then starts the client
 * provider, subscribes the call-center service to websocket messages and starts one order-store
 * loop chosen by role. ExecuteAsync finishes immediately without awaiting anything, so the started
 * components must keep running on their own.
 */
using TelviDor.Shared.Services;
using TelviDor.WebApi.Services;
using TelviDor.WebApi.Services.WebSocket.Client;
using TelviDor.WebApi.Services.WebSocket.Handlers;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using System.Threading;
using System.Threading.Tasks;

namespace TelviDor.WebApi.HostedServices
{
    public class WebsocketClientHostedService : BackgroundService
    {

        private readonly SynchronizationWebsocketClient _synchronizationWebsocketClient;
        private readonly WebSocketClientProvider _webSocketClientProvider;
        private readonly ISynchronizationWebsocketRequestHandler _synchronizationWebsocketRequestHandler;
        private readonly IRegEditValueProvider _regEditValueProvider;
        private readonly IRequestCallCenterService _requestCallCenterService;
        private readonly ICallCenterSendedOrderStore _callCenterSendedOrderStore;
        private readonly IFoodPointComingOrderStore _foodPointComingOrderStore;

        /// <summary>
        /// IsCallCenter and IsFoodPoint read through to the provider on every access, while
        /// CanUseWebSocket is fixed when the service is constructed.
        /// </summary>
        public bool IsCallCenter => _regEditValueProvider.IsCallCenter;
        public bool IsFoodPoint => _regEditValueProvider.IsFoodPoint;
        /// <summary>
        /// Get-only and assigned only in the constructor, so it stays false unless the setting
        /// parses and the role check passes.
        /// </summary>
        public bool CanUseWebSocket { get; }

        public WebsocketClientHostedService(SynchronizationWebsocketClient synchronizationWebsocketClient,
            WebSocketClientProvider webSocketClientProvider,
            ISynchronizationWebsocketRequestHandler synchronizationWebsocketRequestHandler,
            IRegEditValueProvider regEditValueProvider,
            IRequestCallCenterService requestCallCenterService,
            ICallCenterSendedOrderStore callCenterSendedOrderStore,
            IFoodPointComingOrderStore foodPointComingOrderStore,
            IConfiguration configuration)
        {
            this._regEditValueProvider = regEditValueProvider;
            _synchronizationWebsocketClient = synchronizationWebsocketClient;
            _webSocketClientProvider = webSocketClientProvider;
            _synchronizationWebsocketRequestHandler = synchronizationWebsocketRequestHandler;
            this._requestCallCenterService = requestCallCenterService;
            this._callCenterSendedOrderStore = callCenterSendedOrderStore;
            this._foodPointComingOrderStore = foodPointComingOrderStore;


            // Examples: "true" on a food point gives true, and "false" gives false. A missing,
            // blank or non-boolean value such as "yes" leaves the property false, because TryParse
            // fails or is skipped.
            var useWebSocketsStringValue = configuration.GetSection("UseWebsockets").Value;
            if (!string.IsNullOrWhiteSpace(useWebSocketsStringValue))
            {
                if (bool.TryParse(useWebSocketsStringValue, out var __))
                {
                    // Both role flags are read here at construction, so later changes to them do
                    // not affect CanUseWebSocket.
                    this.CanUseWebSocket = __ && (this.IsCallCenter || this.IsFoodPoint);
                }
            }
        }

        protected override Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // When websockets are disabled, no client, subscription or loop is started.
            if(!this.CanUseWebSocket)
                return Task.CompletedTask;

            //websocket client
            _webSocketClientProvider.Start();
            // The call-center service subscribes after the provider has started, whichever role is
            // active.
            this._requestCallCenterService.SubscribeWebSocketMessages();

            // If both role flags are true, only the food point loop starts, because this branch is
            // checked first.
            if (this.IsFoodPoint)
            {
                this._foodPointComingOrderStore.StartLoop();
            }else if (this.IsCallCenter)
            {
                this._callCenterSendedOrderStore.StartLoop();
            }
            // The task is already complete on return, so the host treats ExecuteAsync as finished
            // at once.
            return Task.CompletedTask;
        }
    }
}
