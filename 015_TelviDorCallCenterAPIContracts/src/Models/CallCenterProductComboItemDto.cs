/*
 * One component of a combo product: the combo id, the component product id, and a count stored as
 * double, so it may be fractional.
 */
using Newtonsoft.Json;

namespace TelviDor.CallCenterAPI.Contracts.Models
{
    public class CallCenterProductComboItemDto
    {
        [JsonProperty("combo")]
        public int ComboItemId { get; set; }
        [JsonProperty("product")]
        public int ProductId { get; set; }
        [JsonProperty("count")]
        public double Count { get; set; }
    }
}
