/*
 * Thread-safe map from a connection id to the table message registered for it.
 */
using TelviDor.Shared.Models;
using System;
using System.Collections.Concurrent;

namespace TelviDor.WebApi.Models
{
    public class WebSocketClientTableMessageContainer
    {
        private readonly ConcurrentDictionary<Guid, TableMessage> _connections = new();

        public void AddConnection(Guid id, TableMessage tableMessage)
        {
            // Adding an id that already exists replaces its message, so the last call wins.
            _connections.AddOrUpdate(id, tableMessage, (Guid old, TableMessage newv) => tableMessage);
        }

        public TableMessage RemoveConnection(Guid connectionId)
        {
            // For an unknown id, TryRemove leaves the out value at its default, which is returned
            // without an error.
            _connections.TryRemove(connectionId, out TableMessage removeConnection);

            return removeConnection;
        }
    }
}
