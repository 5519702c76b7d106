/*
 * Stores the version passed to the latest Request call; each call overwrites the previous value,
 * null included.
 */
namespace TelviDor.WebApi.Services;

public class KdsUpdateSignal
{
    public string? RequestedVersion { get; private set; }

    public void Request(string? version)
    {
        RequestedVersion = version;
    }
}
