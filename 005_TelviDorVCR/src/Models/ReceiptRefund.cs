/*
 * Refund request body that Newtonsoft writes with snake_case keys for positions, payments and the
 * original receipt's details.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelviDor.VCR.Models
{
    public class ReceiptRefund
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("positions")]
        public IEnumerable<VCRPosition> Positions { get; set; }

        [JsonProperty("payments")]
        public IEnumerable<VCRPayment> Payments { get; set; }

        /// <summary>
        /// ReceiptInfo has no JSON attributes, so its fields go out under their C# names inside
        /// refund_info.
        /// </summary>
        [JsonProperty("refund_info")]
        public ReceiptInfo ReceiptInfo { get; set; }
    }
}
