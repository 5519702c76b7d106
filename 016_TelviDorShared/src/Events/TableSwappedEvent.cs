/*
 * Reports an order moved from one table to another, with the new table's name.
 */
using System;
using Newtonsoft.Json;

namespace TelviDor.Shared.Events
{
    public class TableSwappedEvent
    {
        [JsonProperty("order_id")]
        public int OrderId { get; set; }

        [JsonProperty("from_table_id")]
        public int FromTableId { get; set; }

        [JsonProperty("to_table_id")] 
        public int ToTableId { get; set; }

        /// <summary>
        /// This is the only property without a JsonProperty name, so Newtonsoft writes it as
        /// ToTableName while the others use snake_case keys.
        /// </summary>
        public String ToTableName { get; set; }
    }
}
