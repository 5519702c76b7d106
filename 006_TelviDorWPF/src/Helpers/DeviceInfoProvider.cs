/*
 * Collects a snapshot of the machine into a TerminalInfo: the machine name, the OS caption from
 * WMI, the OS version string, the executing assembly version, the host's first IPv4 address and
 * the hardware address of the first active non-loopback network interface. Each lookup falls back
 * to an "Unknown" text when it finds nothing. Only the WMI lookup also turns exceptions into that
 * fallback.
 */
using System;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;

namespace TelviDor.WPF.Helpers
{
    public class TerminalInfo
    {
        public string DeviceName { get; set; }
        public string OSName { get; set; }
        public string OSVersion { get; set; }
        public string AppVersion { get; set; }
        public string IPAddress { get; set; }
        public string MacAddress { get; set; }
    }

    public static class DeviceInfoProvider
    {
        public static TerminalInfo GetTerminalInfo()
        {
            return new TerminalInfo
            {
                DeviceName = Environment.MachineName,
                OSName = GetOSFullName(),
                OSVersion = Environment.OSVersion.VersionString,
                AppVersion = Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? "Unknown",
                IPAddress = GetLocalIPAddress(),
                MacAddress = GetMacAddress()
            };
        }

        private static string GetOSFullName()
        {
            try
            {
                using var searcher = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem");
                // Only the first row of the query is read; an empty result falls through to the
                // final return.
                foreach (var item in searcher.Get())
                {
                    return item["Caption"]?.ToString() ?? "Unknown OS";
                }
            }
            catch { return "Unknown OS"; }
            return "Unknown OS";
        }

        private static string GetLocalIPAddress()
        {
            var hostEntry = Dns.GetHostEntry(Dns.GetHostName());
            // IPv6 addresses are skipped. Exceptions from the DNS calls are not caught, so they
            // reach the caller of GetTerminalInfo.
            return hostEntry.AddressList
                .FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork)?.ToString() ?? "Unknown";
        }

        private static string GetMacAddress()
        {
            // Interfaces are taken in the order the system returns them. PhysicalAddress.ToString
            // gives hex digits without separators, and an interface with no hardware address
            // yields an empty string rather than "Unknown".
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(nic => nic.OperationalStatus == OperationalStatus.Up &&
                              nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(nic => nic.GetPhysicalAddress().ToString())
                .FirstOrDefault() ?? "Unknown";
        }
    }
}
