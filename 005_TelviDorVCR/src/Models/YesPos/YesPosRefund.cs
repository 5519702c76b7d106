/*
 * Refund payload with every sale field plus the original receipt's details under "RefundInfo".
 */
using Newtonsoft.Json;

namespace TelviDor.VCR.Models.YesPos
{
    public class YesPosRefund: YesPosSale
    {
        [JsonProperty("RefundInfo")]
        public YesPosRefundInfo YesPosRefundInfo { get; set; }
    }
}
