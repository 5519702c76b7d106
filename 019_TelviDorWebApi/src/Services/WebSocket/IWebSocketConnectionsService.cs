/*
 * Tracks websocket connections and broadcasts messages to them.
 */
using TelviDor.WebApi.Infrastructure;
using System;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.WebSocket
{
    public interface IWebSocketConnectionsService
    {
        void AddConnection(WebSocketConnection connection);

        /// <summary>
        /// Connections are added synchronously but removed asynchronously, by Guid.
        /// </summary>
        Task RemoveConnection(Guid connectionId);

        Task SendToAllAsync(string message);
        /// <summary>
        /// The generic overload takes a model in place of a ready string.
        /// </summary>
        Task SendToAllAsync<T>(T model);
    }
}
