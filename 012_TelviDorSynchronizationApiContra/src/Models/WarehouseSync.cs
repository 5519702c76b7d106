/*
 * Ingredient stock record with count, ingredient id and time, the time written under created_at
 * rather than the created key most other models use.
 */
using Newtonsoft.Json;
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class WarehouseSync : SyncBase
    {
        [JsonProperty("created_at")]
        public DateTime Created { get; set; }

        [JsonProperty("count")]
        public decimal Count { get; set; }

        [JsonProperty("ingredient")]
        public int IngredientId { get; set; }
    }
}
