/*
 * One product line of an order with price, count and total, an optional worker and that worker's
 * percent, each bound to a snake_case JSON key.
 */
using Newtonsoft.Json;
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class OrderItemSync : SyncBase
    {

        [JsonProperty("order")]
        public int OrderId { get; set; }
        [JsonProperty("product")]
        public int ProductId { get; set; }
        [JsonProperty("price")]
        public decimal Price { get; set; }
        /// <summary>
        /// Count is double while Price and Total are decimal; Total is stored as set, as nothing
        /// here computes it from Price and Count.
        /// </summary>
        [JsonProperty("count")]
        public double Count { get; set; }
        [JsonProperty("total")]
        public decimal Total { get; set; }
        [JsonProperty("worker")]
        public int? WorkerId { get; set; }
        [JsonProperty("created")]
        public DateTime Created { get; set; }

        [JsonProperty("worker_percent")]
        public decimal WorkerPercent { get; set; }
        [JsonProperty("use_in_service_percentage")]
        public bool UseInServicePercentage { get; set; }
    }
}
