/*
 * Sale payload sent to YesPos, holding cash and card amounts received, receipt number, time,
 * location, extra info and items under PascalCase keys.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelviDor.VCR.Models.YesPos
{
    public class YesPosSale
    {
        [JsonProperty("ExtraInfo")]
        public ExtraInfo ExtraInfo { get; set; }

        /// <summary>
        /// ReceivedCash and ReceivedCard are whole numbers; refunds reuse this whole shape through
        /// YesPosRefund.
        /// </summary>
        [JsonProperty("ReceivedCash")]
        public long ReceivedCash { get; set; }

        [JsonProperty("ReceiptNumber")]
        public string ReceiptNumber { get; set; }

        [JsonProperty("ReceivedCard")]
        public long ReceivedCard { get; set; }

        [JsonProperty("Time")]
        public string Time { get; set; }

        [JsonProperty("Location")]
        public YesPosLocation Location { get; set; }

        [JsonProperty("Items")]
        public IEnumerable<YesPosItem> Items { get; set; }
    }
}
