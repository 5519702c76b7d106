/*
 * Optional extra data on an EPOS sale that holds the card type.
 */
using Newtonsoft.Json;

namespace TelviDor.VCR.Models.EPOS
{
    public class EposExtraInfo
    {
        [JsonProperty("cardType")]
        public VCRCardType CardType { get; set; }
    }
}
