/*
 * Order line recorded as removed, with the same order, product, price, count, total and worker
 * fields as OrderItemSync plus the removal time.
 */
using Newtonsoft.Json;
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class RemovedOrderItemSync : SyncBase
    {
        [JsonProperty("order")]
        public int OrderId { get; set; }
        [JsonProperty("product")]
        public int ProductId { get; set; }
        [JsonProperty("price")]
        public decimal Price { get; set; }
        [JsonProperty("count")]
        public double Count { get; set; }
        [JsonProperty("total")]
        public decimal Total { get; set; }
        [JsonProperty("worker")]
        public int? WorkerId { get; set; }
        /// <summary>
        /// Stands where OrderItemSync has created, and the worker percent fields are absent.
        /// </summary>
        [JsonProperty("removed_date")]
        public DateTime RemovedDate { get; set; }
    }
}
