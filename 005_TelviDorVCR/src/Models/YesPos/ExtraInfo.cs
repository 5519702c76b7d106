/*
 * Extra receipt info holding only the card type, written as "CardType".
 */
using Newtonsoft.Json;

namespace TelviDor.VCR.Models.YesPos
{
    public class ExtraInfo
    {
        [JsonProperty("CardType")]
        public VCRCardType CardType { get; set; }
    }
}
