using TelviDor.Shared.Enumerations;

namespace TelviDor.Shared.Services
{
    /// <summary>
    /// Maps the organisation type text kept in the registry ("offline", "online", "online_new";
    /// empty or "0" for offline) to SynchronizationType and back.
    /// </summary>
    public static class OrganizationTypeHelper
    {
        public static SynchronizationType DetermineTypeByString(string type) => type switch
        {
            "online" => SynchronizationType.Online,
            "online_new" => SynchronizationType.OnlineV2,
            _ => SynchronizationType.Offline
        };

        public static string DetermineTypeByType(SynchronizationType type) => type switch
        {
            SynchronizationType.Online => "online",
            SynchronizationType.OnlineV2 => "online_new",
            _ => "offline"
        };
    }
}
