/*
 * Device and app details for a terminal: names, OS, network addresses, token, app version, IsKDS
 * flag, theme and local settings.
 */
using System.Collections.Generic;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;

namespace TelviDor.Shared.DTO
{
    public class TerminalInfoDto
    {
        public string DeviceName { get; set; }
        public string OSName { get; set; }
        public string OSVersion { get; set; }
        public string IPAddress { get; set; }
        public string MacAddress { get; set; }
        public string Token { get; set; }
        public string AppVersion { get; set; }
        public bool IsKDS { get; set; }
        public string Theme { get; set; }
        /// <summary>
        /// Local settings as free-form string keys and values.
        /// </summary>
        public Dictionary<string, string> LocalSettings { get; set; }
    }
}
