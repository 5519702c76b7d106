/*
 * Base for websocket clients built on Websocket.Client; subclasses supply the URI and a message
 * hook, while this class owns the connection. Start launches InitializeWebSocket on a background
 * task, which creates the client, subscribes disconnect, reconnect and message handlers, and
 * starts it. Every message then reaches OnMessageReceivedHandler. SendMessage and Reconnect act on
 * the client that initialization created.
 */
using TelviDor.Shared.Services;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using Websocket.Client;

namespace TelviDor.WebApi.Services.WebSocket.Client
{
    public abstract class WebSocketClientProviderBase
    {
        /// <summary>
        /// Null until the background initialization assigns it; IsRunning and SendMessage allow for
        /// that.
        /// </summary>
        protected WebsocketClient _client;
        protected readonly IRegEditValueProvider _regEditValueProvider;
        protected readonly ILogger<WebSocketClientProviderBase> _logger;

        public abstract string CreateWebsocketUrl();
        public abstract Uri CreateWebsocketUri();

        public string Key => _regEditValueProvider.GetUniqueClientKeyValue();

        public bool IsRunning=>(_client != null && _client.IsRunning);

        public WebSocketClientProviderBase(IRegEditValueProvider regEditValueProvider,
            ILogger<WebSocketClientProviderBase> logger
            )
        {
            _regEditValueProvider = regEditValueProvider;
            _logger = logger;
        }

        /// <summary>
        ///     Start websocket async method
        /// </summary>
        public void Start()
        {
            // Returns without creating a second client when the current one is already running.
            if (IsRunning)
            {
                return;
            }

            // Fire-and-forget: Start returns at once, and errors inside the try below are only
            // logged.
            _ = Task.Run(async () =>
            {
                await InitializeWebSocket();
            });
        }

        public async Task Reconnect()
        {
            // Needs _client to exist, so it can be used only after Start's background task has
            // created it.
            await _client.Reconnect();
        }

        /// <summary>
        ///     Initialize Web socket + create listeners
        /// </summary>
        private async Task InitializeWebSocket()
        {
            var exitEvent = new ManualResetEvent(false);
            var url = CreateWebsocketUri();

            try
            {
                _logger.LogInformation("Start server key = " + Key);

                // ReconnectTimeout makes the library reconnect after three hours without any
                // incoming message; ErrorReconnectTimeout waits two seconds before reconnecting
                // after an error.
                _client = new WebsocketClient(url)
                {
                    ReconnectTimeout = TimeSpan.FromHours(3),
                    ErrorReconnectTimeout = TimeSpan.FromSeconds(2)
                };

                _client.DisconnectionHappened.Subscribe(info => OnDisconnected(info));
                _client.ReconnectionHappened.Subscribe(info => OnReconnection(info));
                _client.MessageReceived.Subscribe(msg => OnMessageReceived(msg));

                await _client.Start();

                // Nothing here sets the event, so the background task stays blocked on this line
                // after the client starts, while the subscriptions keep handling traffic.
                exitEvent.WaitOne();
            }
            catch (Exception e)
            {
                _logger.LogError("Error while start websocket server {0}", e.Message);
            }
        }

        /// <summary>
        ///     Websocket Reconnected
        /// </summary>
        private void OnReconnection(ReconnectionInfo obj)
        {
            _logger.LogInformation("Websocket reconected");
        }

        /// <summary>
        ///     Websocket Disconnected
        /// </summary>
        private void OnDisconnected(DisconnectionInfo info)
        {
            _logger.LogWarning("Disconnected {0}", info.Exception?.ToString());
        }

        private void OnMessageReceived(ResponseMessage responseMessage)
        {
            // Keep-alive "pong" replies are not logged, but they are still passed to the handler
            // below.
            if (responseMessage.Text != "pong")
            {
                _logger.LogInformation("Message received from WebSocket : {0}", responseMessage.Text);
            }

            OnMessageReceivedHandler(responseMessage);
        }

        /// <summary>
        /// Empty by default; subclasses override it to act on each incoming message.
        /// </summary>
        public virtual void OnMessageReceivedHandler(ResponseMessage responseMessage)
        {

        }

        public void SendMessage(string json)
        {
            _client?.Send(json);
        }
    }
}
