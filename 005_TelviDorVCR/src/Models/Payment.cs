/*
 * Binds a payment's type and whole-number value to the JSON keys type and value.
 */
using Newtonsoft.Json;

namespace TelviDor.VCR.Models
{
    public class Payment
    {
        [JsonProperty("type")]
        public VcrPaymentType PaymentType { get; set; }

        [JsonProperty("value")]
        public int Value { get; set; }
    }
}
