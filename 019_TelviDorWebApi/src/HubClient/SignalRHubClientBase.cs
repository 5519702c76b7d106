/*
 * Wraps a SignalR HubConnection and a logger as a base for hub clients. It exposes the connection
 * through Hub and provides a start routine that keeps retrying until the connection opens.
 */
using System;
using System.Threading.Tasks;
using TelviDor.WebApi.Stores;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.HubClient
{
    public class SignalRHubClientBase
    {
        private readonly HubConnection _connection;
        protected readonly ILogger<SignalRHubClientBase> _logger;

        public HubConnection Hub => _connection;

        public SignalRHubClientBase(HubConnection hubConnection, ILogger<SignalRHubClientBase> logger)
        {
            _connection = hubConnection;
            _logger = logger;
        }

        /// <summary>
        /// Loops until StartAsync succeeds, waiting five seconds after each failure. It only ever
        /// returns true and never gives up, so a caller awaiting it stays blocked until the server
        /// is reachable.
        /// </summary>
        public async Task<bool> ConnectWithRetryAsync()
        {
            while (true)
            {
                try
                {
                    await _connection.StartAsync();
                    _logger.LogInformation("Connected to signalR");
                    return true;
                }
                catch (Exception exception)
                {
                    await Task.Delay(5000);
                }
            }
        }
    }
}
