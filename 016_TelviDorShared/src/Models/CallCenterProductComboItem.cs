/*
 * One component of a combo product: the combo's id, the component product's id and its count.
 */
using Newtonsoft.Json;

namespace TelviDor.Shared.Models
{
    public class CallCenterProductComboItem
    {
        [JsonProperty("combo")]
        public int ComboId { get; set; }

        [JsonProperty("product")]
        public int ProductId { get; set; }


        [JsonProperty("count")]
        public double Count { get; set; }
    }
}
