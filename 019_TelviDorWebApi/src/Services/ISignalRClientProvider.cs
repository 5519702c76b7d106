/*
 * Exposes only the concurrent dictionary of SignalR connections, keyed by string.
 */
using System.Collections.Concurrent;
using TelviDor.WebApi.Models;

namespace TelviDor.WebApi.Services
{
    public interface ISignalRClientProvider
    {
        ConcurrentDictionary<string, ConnectionData> ConnectionClients { get; }
    }
}
