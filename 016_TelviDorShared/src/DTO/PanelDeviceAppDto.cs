/*
 * Maps device counts per app kind and the subscription plan from snake_case JSON keys.
 */
using Newtonsoft.Json;

namespace TelviDor.Shared.DTO
{
    public class PanelDeviceAppDto
    {
        [JsonProperty("desktop_device_count")]
        public ushort? Desktop { get; set; }

        [JsonProperty("waiter_mobile_device_count")]
        public ushort? Mobile { get; set; }

        [JsonProperty("kds_device_count")]
        public ushort? KDS { get; set; }

        [JsonProperty("subscription_plan")]
        public string Tariff { get; set; }
    }
}
