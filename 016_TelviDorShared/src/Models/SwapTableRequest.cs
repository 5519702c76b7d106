/*
 * Table move request whose JSON names come from JsonProperty, so renaming a property leaves the
 * wire names unchanged.
 */
using Newtonsoft.Json;

namespace TelviDor.Shared.Models
{
    public class SwapTableRequest
    {
        [JsonProperty("order_id")]
        public int OrderId { get; set; }
        
        [JsonProperty("from_table_id")]
        public int FromTableId { set; get; }
        
        [JsonProperty("to_table_id")]
        public int ToTableId { set; get; }
    }
}
