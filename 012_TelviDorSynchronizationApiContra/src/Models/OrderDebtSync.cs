/*
 * Debt taken on an order, tying an amount and a comment to order, customer and worker ids, with a
 * flag for full payment.
 */
using Newtonsoft.Json;
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class OrderDebtSync : SyncBase
    {
        [JsonProperty("created")]
        public DateTime Created { get; set; }

        [JsonProperty("comment")]
        public string Comment { get; set; }

        [JsonProperty("amount")]
        public decimal Amount { get; set; }

        [JsonProperty("order")]
        public int OrderId { get; set; }

        [JsonProperty("customer")]
        public int CustomerId { get; set; }

        [JsonProperty("worker")]
        public int WorkerId { get; set; }

        /// <summary>
        /// The key is spelled fully_payed; renaming the attribute string changes the JSON that is
        /// read and written.
        /// </summary>
        [JsonProperty("fully_payed")]
        public bool FullyPayed { get; set; }
    }
}
