/*
 * Income header with title, creation time and an integer type code, linked to a worker and an
 * optional provider, mapped to JSON keys by attributes.
 */
using Newtonsoft.Json;
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class IncomeSync : SyncBase
    {
        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("created")]
        public DateTime Created { get; set; }

        [JsonProperty("worker")]
        public int WorkerId { get; set; }

        [JsonProperty("type")]
        public int IncomeType { get; set; }

        /// <summary>
        /// Nullable, so an income may carry no provider id.
        /// </summary>
        [JsonProperty("provider")]
        public int? ProviderId { get; set; }

        [JsonProperty("is_deleted")]
        public bool IsDeleted { get; set; }
    }
}
