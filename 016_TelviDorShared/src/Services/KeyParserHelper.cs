using System.Management;
using System.Security.Cryptography;
using System.Text;

namespace TelviDor.Shared.Services
{
    /// <summary>
    /// Hardware ids of this machine and the HMAC used to bind licence keys to them.
    /// </summary>
    public static class KeyParserHelper
    {
        private const string SecretMissing = "The licence HMAC secret is not part of this source tree.";

        /// <summary>
        /// HMAC secret of server keys. It is not in the source tree, so reading it fails.
        /// </summary>
        public static string ServerKey => throw new InvalidOperationException(SecretMissing);

        /// <summary>
        /// HMAC secret of client keys. It is not in the source tree, so reading it fails.
        /// </summary>
        public static string ClientKey => throw new InvalidOperationException(SecretMissing);

        // The ids are read through WMI; on an OS other than Windows they are empty.
        public static string CpuId() => OperatingSystem.IsWindows()
            ? Wmi("Win32_Processor", "ProcessorId")
            : string.Empty;

        public static string BiosId() => OperatingSystem.IsWindows()
            ? Wmi("Win32_BIOS", "SerialNumber")
            : string.Empty;

        public static string BaseId() => OperatingSystem.IsWindows()
            ? Wmi("Win32_BaseBoard", "SerialNumber")
            : string.Empty;

        /// <summary>
        /// Lower-case hex HMAC-SHA256 of the message under the key.
        /// </summary>
        public static string HmacSHA256Client(string key, string message)
        {
            using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key));
            var hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(message));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        /// <summary>
        /// First non-empty value of the property; empty when none has one.
        /// </summary>
        private static string Wmi(string wmiClass, string property)
        {
            using var searcher = new ManagementObjectSearcher($"SELECT {property} FROM {wmiClass}");
            foreach (var item in searcher.Get())
            {
                var value = item[property]?.ToString();
                if (!string.IsNullOrWhiteSpace(value))
                {
                    return value;
                }
            }
            return string.Empty;
        }
    }
}
