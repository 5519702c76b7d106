/*
 * One worker's shift, with worker id, start time and an optional close time that stays null until
 * it is set.
 */
using Newtonsoft.Json;
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class WorkerShiftSync : SyncBase
    {
        [JsonProperty("worker")]
        public int WorkerId { get; set; }
        [JsonProperty("created")]
        public DateTime Created { get; set; }
        [JsonProperty("closed")]
        public DateTime? Closed { get; set; }
    }
}
