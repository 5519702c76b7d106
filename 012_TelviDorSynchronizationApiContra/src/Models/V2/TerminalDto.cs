/*
 * Describes a device record: title, token, names, last address and activity time, app and OS
 * details, device type and last login. LastUpdateRequestedAt, LastLoginAt and LastLoginWorkerId
 * are nullable. LastActiveAt is not nullable, so it holds DateTime.MinValue when unset.
 */
using Newtonsoft.Json;
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class TerminalDto : IDto
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public string Token { get; set; }

        public string DeviceName { get; set; }

        public string DisplayShortName { get; set; }

        public string LastIpAddress { get; set; }

        public DateTime LastActiveAt { get; set; }

        public bool IsKDS { get; set; }

        public string AppVersion { get; set; }

        public DateTime? LastUpdateRequestedAt { get; set; }

        public string OSName { get; set; }

        public string OSVersion { get; set; }

        public int OSFamily { get; set; }

        public int DeviceType { get; set; }

        public DateTime? LastLoginAt { get; set; }

        public int? LastLoginWorkerId { get; set; }

        /// <summary>
        /// This is the Newtonsoft attribute, so Url is dropped only when Newtonsoft.Json serializes
        /// the object.
        /// </summary>
        [JsonIgnore]
        public string Url
        {
            get
            {
                return "terminal";
            }
        }
    }
}
