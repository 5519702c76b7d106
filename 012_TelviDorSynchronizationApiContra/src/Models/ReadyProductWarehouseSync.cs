/*
 * Stock remainder of a ready product, keyed by product id, with the time it was last updated.
 */
using Newtonsoft.Json;
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class ReadyProductWarehouseSync : SyncBase
    {
        [JsonProperty("remainder")]
        public decimal Remainder { get; set; }
        [JsonProperty("product")]
        public int ProductId { get; set; }
        [JsonProperty("last_updated")]
        public DateTime LastUpdated { get; set; }
    }
}
