/*
 * Request body naming a courier, under the courier key, and the ids of the orders to attach to it,
 * under the orders key.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TelviDor.CallCenterAPI.Contracts.Models
{
   public class CallCenterAttachOrderRequest
    {
        [JsonProperty("courier")]
        public int? CourierId { get; set; }
        [JsonProperty("orders")]
        public IEnumerable<int> OrdersId { get; set; }
    }
}
