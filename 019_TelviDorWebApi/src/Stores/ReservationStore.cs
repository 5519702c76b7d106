/*
 * Holds short-lived slots for terminals, keyed by terminal token, so the number of devices of each
 * type can be counted before they connect. A slot counts for two minutes after it is reserved, and
 * CleanupExpired removes older slots.
 */
using System.Collections.Concurrent;
using TelviDor.Domain.Enumerations;

namespace TelviDor.WebApi.Stores;

public class ReservationStore
{
    // terminalToken → device type + timestamp
    private readonly ConcurrentDictionary<string, (AppDeviceType Type, DateTime Reserved)> _reservations = new();

    public void Reserve(string terminalToken, AppDeviceType type)
    {
        // Reserving again replaces the type and restarts the two-minute window.
        _reservations[terminalToken] = (type, DateTime.UtcNow);
    }

    public void Release(string terminalToken)
    {
        _reservations.TryRemove(terminalToken, out _);
    }

    // Returns true if this terminal already holds a slot
    public bool IsReserved(string terminalToken)
        => _reservations.ContainsKey(terminalToken);

    // Count unexpired reservations for a given type
    public int GetReservedCount(AppDeviceType type)
    {
        var now = DateTime.UtcNow;
        // A slot older than two minutes is not counted, even if it has not been purged yet.
        return _reservations.Count(x =>
            x.Value.Type == type &&
            now - x.Value.Reserved < TimeSpan.FromMinutes(2));
    }

    // Purge stale entries
    public void CleanupExpired()
    {
        var now = DateTime.UtcNow;
        foreach (var entry in _reservations)
        {
            // A slot exactly two minutes old is neither counted above (the check there is <) nor
            // removed here (the check is >).
            if (now - entry.Value.Reserved > TimeSpan.FromMinutes(2))
                _reservations.TryRemove(entry.Key, out _);
        }
    }
}
