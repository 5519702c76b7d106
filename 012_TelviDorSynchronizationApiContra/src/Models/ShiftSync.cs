/*
 * Shift record holding who opened it and when, and who closed it and when.
 */
using Newtonsoft.Json;
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class ShiftSync : SyncBase
    {
        [JsonProperty("worker_created")]
        public int CreatedShiftWorkerId { get; set; }
        /// <summary>
        /// Nullable like Closed below, so both stay null until closing data is set.
        /// </summary>
        [JsonProperty("worker_closed")]
        public int? ClosedShiftWorkerId { get; set; }
        [JsonProperty("created")]
        public DateTime Created { get; set; }
        [JsonProperty("closed")]
        public DateTime? Closed { get; set; }
    }
}
