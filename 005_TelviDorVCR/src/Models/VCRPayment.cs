/*
 * Payment entry with a type, a whole-number value and a card type, which defaults to Personal when
 * not assigned.
 */
using Newtonsoft.Json;

namespace TelviDor.VCR.Models
{
    public class VCRPayment
    {
        [JsonProperty("type")]
        public VcrPaymentType PaymentType { get; set; }

        [JsonProperty("value")]
        public long Value { get; set; }

        [JsonProperty("card_type")]
        public VCRCardType CardType { get; set; } = VCRCardType.Personal;
    }
}
