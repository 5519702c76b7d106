/*
 * Body of the remote check-key reply, mapped from snake_case JSON names; ServerActivationService
 * turns it into an activation state.
 */
using TelviDor.Shared.DTO;
using Newtonsoft.Json;
using System;

namespace TelviDor.WebApi.Models
{
    public class CheckKeyDto
    {
        [JsonProperty("is_expired")]
        public bool IsExpired { get; set; }

        /// <summary>
        /// Read as expired when negative, and as the additional-day state when between 0 and one
        /// day (86400 seconds).
        /// </summary>
        [JsonProperty("time_left")]
        public double TotalSecondsLeft { get; set; }

        [JsonProperty("active_to")]
        public DateTime? ActiveTo { get; set; }

        [JsonProperty("purchase_type")]
        public string SubscriptionStr { get; set; }

        [JsonProperty("org_data")]
        public PanelDeviceAppDto PanelDeviceApp { get; set; }

        [JsonProperty("is_debt")]
        public bool IsDebt { get; set; }
    }
}
