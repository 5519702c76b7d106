using Microsoft.Win32;
using TelviDor.Shared.Models;

namespace TelviDor.Shared.Services
{
    /// <summary>
    /// Reads and writes the machine settings under one registry key (HKLM\SOFTWARE\TelviDor), with
    /// the value names of ReestrConstants. A missing value reads as null.
    /// Where the OS has no registry, a JSON file stands in for it (see JsonRegistryFile).
    /// </summary>
    public class RegEditValueProvider : IRegEditValueProvider
    {
        private const string KeyPath = @"SOFTWARE\TelviDor";

        public bool IsCallCenter => ReadFlag(ReestrConstants.IsCallCenter);
        public bool IsFoodPoint => ReadFlag(ReestrConstants.IsFoodPoind);

        public string GetUniqueServerKeyValue() => Read(ReestrConstants.ServerKey);
        public string GetUniqueClientKeyValue() => Read(ReestrConstants.Key);
        public string GetOrganizationCode() => Read(ReestrConstants.OrgnanizationCode);
        public string GetDealerCode() => Read(ReestrConstants.DealerCode);
        public string GetServerActivationCipher() => Read(ReestrConstants.ServerActivationCipher);
        public void SetServerActivationCipher(string cipher) => Write(ReestrConstants.ServerActivationCipher, cipher);
        public string GetServerBuildVersion() => Read(ReestrConstants.ServerBuildVersion);
        public void SetServerPatchVersion(string version) => Write(ReestrConstants.ServerBuildVersion, version);
        public string GetClientBuildVersion() => Read(ReestrConstants.ClientBuildVersion);
        public void SetClientPatchVersion(string version) => Write(ReestrConstants.ClientBuildVersion, version);
        public string GetRecommenedClientBuildVersion() => Read(ReestrConstants.RecommenedClientBuildVersion);
        public void SetRecommenedClientBuildVersion(string version) => Write(ReestrConstants.RecommenedClientBuildVersion, version);
        public string GetApplicationSynchronizationType() => Read(ReestrConstants.SyncType);
        public void SetOrganizationType(string type) => Write(ReestrConstants.SyncType, type);
        public string GetCallCenterUrl() => Read(ReestrConstants.CallCenterApi);
        public string GetUpdateServerApi() => Read(ReestrConstants.UpdaterServerApi);

        /// <summary>
        /// "1" or "true" (any case) is set; anything else, or no value, is not.
        /// </summary>
        private bool ReadFlag(string name)
        {
            var value = Read(name);
            return value == "1" || string.Equals(value, bool.TrueString, StringComparison.OrdinalIgnoreCase);
        }

        private string Read(string name)
        {
            if (!OperatingSystem.IsWindows())
            {
                return JsonRegistryFile.Read(name);
            }

            using var key = Registry.LocalMachine.OpenSubKey(KeyPath);
            return key?.GetValue(name)?.ToString();
        }

        /// <summary>
        /// Writing HKLM needs administrator rights; without them a SecurityException or
        /// UnauthorizedAccessException reaches the caller.
        /// </summary>
        private void Write(string name, string value)
        {
            if (!OperatingSystem.IsWindows())
            {
                JsonRegistryFile.Write(name, value);
                return;
            }

            using var key = Registry.LocalMachine.CreateSubKey(KeyPath);
            key.SetValue(name, value ?? string.Empty);
        }
    }
}
