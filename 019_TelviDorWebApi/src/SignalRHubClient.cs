/*
 * Connects to a SignalR hub as a client and passes product, category and worker change messages to
 * the synchronization handler. Each handler runs on a thread-pool task, so message handling does
 * not wait for it. When the connection closes, one reconnect loop retries every two seconds until
 * the connection is back. The _tryReconnect flag makes sure only one such loop runs at a time.
 */
using System;
using System.Threading.Tasks;
using TelviDor.Shared.Websocket;
using TelviDor.WebApi.Services.WebSocket.Handlers;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;

#nullable disable

namespace TelviDor.WebApi
{
    public class SignalRHubClient
    {
        private readonly HubConnection _connection;
        private readonly ILogger<SignalRHubClient> _logger;
        private bool _tryReconnect;

        public SignalRHubClient(HubConnection connection,
            ISynchronizationWebsocketCRUDMessageHandler handlerService,
            ILogger<SignalRHubClient> logger)
        {
            _connection = connection;
            _logger = logger;
            _connection.On<WebsocketProduct>("ProductChanged", w =>
            {
                _logger.LogInformation("WebsocketProduct");
                // The task is fire-and-forget, so exceptions thrown by the handler are not
                // observed here.
                Task.Run(() => handlerService.HandleProduct(w));
            });
            _connection.On<WebsocketCategory>("CategoryChanged", w =>
            {
                _logger.LogInformation("CategoryChanged");
                Task.Run(() => handlerService.HandleCategory(w));
            });
            _connection.On<WebsocketWorker>("WorkerChanged", w =>
            {
                _logger.LogInformation("WorkerChanged");
                Task.Run(() => handlerService.HandleWorker(w));
            });
            // Registered in the constructor so that any close after a start triggers reconnection.
            // A failed Start is only logged and does not start the retry loop from here.
            _connection.Closed += ConnectionClosed;
        }
        
        public async Task Start()
        {
            try
            {
                await _connection.StartAsync();
                _logger.LogInformation("Hub client started successfully");
            }
            catch (Exception e)
            {
                _logger.LogError("Can not start hubclient {0}", e.ToString());
            }
        }

        private Task ConnectionClosed(Exception arg)
        {
            if (!_tryReconnect)
            {
                _tryReconnect = true;
                // Returns immediately; the retry loop runs on its own task.
                Task.Run(async () => await TryReconnect());
            }
            return Task.CompletedTask;
        }
        
        public async Task TryReconnect()
        {
            // Retries forever, waiting 2 seconds before every attempt including the first, and
            // swallows failures. The flag is cleared once connected, so the next close starts a
            // new loop.
            while (true)
            {
                try
                {
                    await Task.Delay(2000);
                    await _connection.StartAsync();
                    if (_connection.State == HubConnectionState.Connected)
                    {
                        _tryReconnect = false;
                        break;
                    }
                }
                catch
                {
                }
            }
        }
    }
}
