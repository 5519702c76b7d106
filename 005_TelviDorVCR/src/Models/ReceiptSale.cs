/*
 * Sale request body sent as JSON through Newtonsoft. It names the point of sale, session, cashier
 * and seller, and carries the line items and the payments that settle them, all under snake_case
 * keys.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelviDor.VCR.Models
{
    public class ReceiptSale
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("pos_id")]
        public string PosId { get; set; }

        [JsonProperty("session_code")]
        public string SessionCode { get; set; }

        [JsonProperty("cashier_name")]
        public string CashierName { get; set; }

        [JsonProperty("seller_name")]
        public string SellerName { get; set; }

        [JsonProperty("positions")]
        public IEnumerable<VCRPosition> Positions { get; set; }

        [JsonProperty("payments")]
        public IEnumerable<VCRPayment> Payments { get; set; }
    }
}
