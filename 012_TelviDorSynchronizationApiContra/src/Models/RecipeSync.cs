/*
 * Recipe header linking a product id to a creation time.
 */
using Newtonsoft.Json;
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class RecipeSync : SyncBase
    {
        [JsonProperty("created")]
        public DateTime Created { get; set; }

        [JsonProperty("product")]
        public int ProductId { get; set; }
    }
}
