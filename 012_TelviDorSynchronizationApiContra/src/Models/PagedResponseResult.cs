/*
 * Generic page envelope with init-only items and counts; Newtonsoft writes and reads the counts
 * under snake_case names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class PagedResponseResult<T>
    {
        public IEnumerable<T> Items { get; init; }
        [JsonProperty("items_count")]
        public int ItemsCount { get; init; }
        [JsonProperty("pages_count")]
        public int PagesCount { get; init; }
    }

    /// <summary>
    /// Adds a decimal Total to a page of movements.
    /// </summary>
    public class MovementPagedResponseResult : PagedResponseResult<SynchronizationMovement>
    {
        public decimal Total { get; set; }
    }
}
