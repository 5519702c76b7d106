/*
 * Body for a Smartone cash withdrawal, passed to MakeWithdraw, with the amount sent as a
 * whole-number long.
 */
using Newtonsoft.Json;

namespace TelviDor.VCR.Models.Smartone
{
    public class WithdrawRequest
    {
        [JsonProperty("docNumber")]
        public string DocNumber { get; set; }

        [JsonProperty("employeeName")]
        public string EmployeeName { get; set; }

        [JsonProperty("amount")]
        public long Amount { get; set; }

        [JsonProperty("currency")]
        public string Currency { get; set; }
    }
}
