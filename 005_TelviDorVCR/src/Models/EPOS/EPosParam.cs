/*
 * Payment parameters of an EPOS sale, sent under "params". The received cash and card amounts are
 * longs, while the duty, fine and contract sums are strings.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TelviDor.VCR.Models.EPOS
{
    public class EPosParam
    {
        [JsonProperty("paycheckNumber")]
        public string PaycheckNumber { get; set; }

        [JsonProperty("paymentNumber")]
        public string PaymentNumber { get; set; }

        [JsonProperty("note")]
        public string Note { get; set; }

        [JsonProperty("stateDuty")]
        public string StateDuty { get; set; }

        [JsonProperty("fineAmount")]
        public string FineAmount { get; set; }

        [JsonProperty("contractSum")]
        public string ContractSum { get; set; }

        [JsonProperty("receivedCash")]
        public long ReceivedCash { get; set; }

        [JsonProperty("receivedCard")]
        public long ReceivedCard { get; set; }

        /// <summary>
        /// Holds the EposPosition lines. If left null, Newtonsoft's defaults write it as "items":
        /// null.
        /// </summary>
        [JsonProperty("items")]
        public IEnumerable<EposPosition> Items { get; set; }
    }
}
