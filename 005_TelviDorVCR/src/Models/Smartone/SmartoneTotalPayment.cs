/*
 * A payment total made of a string code and a whole-number amount.
 */
using Newtonsoft.Json;

namespace TelviDor.VCR.Models.Smartone
{
    public class SmartoneTotalPayment
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("amount")]
        public long Amount { get; set; }
    }
}
