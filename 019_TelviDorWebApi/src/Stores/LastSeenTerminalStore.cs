/*
 * Records, for each terminal token, the UTC time it was last marked online, so callers can ask
 * whether a terminal was seen recently enough to reconnect.
 */
using System.Collections.Concurrent;

namespace TelviDor.WebApi.Stores;

public class LastSeenTerminalStore
{
    private readonly ConcurrentDictionary<string, DateTime> _lastSeen = new();

    public void MarkOnline(string terminalToken)
        => _lastSeen[terminalToken] = DateTime.UtcNow;

    /// <summary>
    /// A token that was never marked, or was removed, gives false; e.g. with a 30 s timeout, a
    /// token marked 10 s ago gives true.
    /// </summary>
    public bool CanReconnect(string terminalToken, TimeSpan timeout)
        => _lastSeen.TryGetValue(terminalToken, out var lastSeen) &&
           (DateTime.UtcNow - lastSeen) < timeout;

    public void Remove(string terminalToken)
        => _lastSeen.TryRemove(terminalToken, out _);
}
