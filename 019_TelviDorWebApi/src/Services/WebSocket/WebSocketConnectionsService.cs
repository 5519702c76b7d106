/*
 * Keeps the live WebSocket connections, keyed by their Guid, and broadcasts raw text or
 * JSON-serialized objects to all of them. On disconnect, it also frees the table held by that
 * connection. The table message container returns the last table message recorded for the
 * connection. If that message marked the table busy, the table's state row is set free and SignalR
 * hub clients are notified. A fresh DI scope is created for each removal, because this service
 * holds a scope factory and not a DbContext.
 */
using TelviDor.Infrastructure.Context;
using TelviDor.WebApi.Hubs;
using TelviDor.WebApi.Infrastructure;
using TelviDor.WebApi.Models;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace TelviDor.WebApi.Services.WebSocket
{
    public class WebSocketConnectionsService : IWebSocketConnectionsService
    {
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly ILogger<WebSocketConnectionsService> _logger;
        private readonly IHubContext<CommonHub> _hubContext;
        private readonly WebSocketClientTableMessageContainer _webSocketClientTableMessageContainer;
        /// <summary>
        /// A concurrent dictionary is used because connections are added, removed and enumerated
        /// from different requests at the same time.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, WebSocketConnection> _connections = new();
        public WebSocketConnectionsService(IServiceScopeFactory serviceScopeFactory, ILogger<WebSocketConnectionsService> logger, IHubContext<CommonHub> hubContext, WebSocketClientTableMessageContainer webSocketClientTableMessageContainer)
        {
            _serviceScopeFactory = serviceScopeFactory;
            _logger = logger;
            _hubContext = hubContext;
            _webSocketClientTableMessageContainer = webSocketClientTableMessageContainer;
        }

        public void AddConnection(WebSocketConnection connection)
        {
            System.Console.WriteLine($"Connected {connection.Id}");
            // TryAdd ignores a duplicate Id: the connection already stored stays registered, and
            // the new one is not kept.
            _connections.TryAdd(connection.Id, connection);
        }

        public async Task RemoveConnection(Guid connectionId)
        {
            System.Console.WriteLine($"Disconnected {connectionId}");
            // For an unknown id, the out value is null, so Dispose is skipped. The table container
            // is still cleaned up below.
            _connections.TryRemove(connectionId, out var webSocketConnection);
            webSocketConnection?.Dispose();

            var message = _webSocketClientTableMessageContainer.RemoveConnection(connectionId);
            if (message != null && message.IsBusy)
            {
                using var scope = _serviceScopeFactory.CreateScope();
                using var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();
                // The row is loaded untracked and then attached through Entry, with only
                // IsTableBussy marked modified. SaveChanges therefore updates just that one
                // column.
                var state = await db.TableStates.AsNoTracking().FirstOrDefaultAsync(x => x.TableModelId == message.TableId);
                if (state != null)
                {
                    state.IsTableBussy = false;
                    db.Entry(state).Property(x => x.IsTableBussy).IsModified = true;
                    await db.SaveChangesAsync();
                    // MessageAnyWay is sent so hub clients learn that the table was released by a
                    // disconnect.
                    await _hubContext.Clients.All.SendAsync("RecieveTableMessage", new Shared.Models.TableMessage()
                    {
                        TableId = message.TableId,
                        TableMessageType = Shared.Models.TableMessageType.MessageAnyWay
                    });
                }
            }
        }

        /// <summary>
        /// The object is serialized with Newtonsoft's default settings, and the JSON text is then
        /// broadcast.
        /// </summary>
        public async Task SendToAllAsync<T>(T model)
        {
            var json = JsonConvert.SerializeObject(model);
            await SendToAllAsync(json);
        }

        public Task SendToAllAsync(string message)
        {
            var tasks = new List<Task>();
            // All sends start before any is awaited. With no connections, WhenAll returns an
            // already completed task. If any send fails, the returned task faults, but the other
            // sends still run.
            foreach (var connection in _connections.Values)
                tasks.Add(connection.SendAsync(message));
            return Task.WhenAll(tasks);
        }
    }
}
