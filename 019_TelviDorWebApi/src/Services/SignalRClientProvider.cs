/*
 * Holds the single connection dictionary, keyed by client IP address, that SignalRClientHandler
 * takes by reference.
 */
using System.Collections.Concurrent;
using TelviDor.WebApi.Models;

namespace TelviDor.WebApi.Services
{
    public class SignalRClientProvider : ISignalRClientProvider
    {
        public ConcurrentDictionary<string, ConnectionData> ConnectionClients { get; }

        public SignalRClientProvider()
        {
            ConnectionClients = new ConcurrentDictionary<string, ConnectionData>();
        }
      
    }
}
