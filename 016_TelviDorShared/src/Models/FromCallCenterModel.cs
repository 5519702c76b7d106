/*
 * Holds one incoming order with its items, organisation type, remote order id, and lists of
 * removed and updated items, as filled by RootFromCallCenterModel.Build. OrderType is computed
 * from the raw order_type text and is kept out of JSON.
 */
using System.Collections.Generic;
using TelviDor.Domain.Entities;
using Newtonsoft.Json;

namespace TelviDor.Shared.Models
{
    public class FromCallCenterModel
    {
        [JsonProperty("order")]
        public CallCenterFoodPointOrder Order { get; set; }
        [JsonProperty("order_items")]
        public ICollection<CallCenterFoodPointOrderItem> OrderItem { get; set; }
        [JsonProperty("org_type")]
        public string OrgType { get; set; }
        [JsonProperty("call_center_order_id")]
        public int OrderIdFromCallCenter { get; set; }
        [JsonProperty("removed_order_items")]
        public IEnumerable<OrderItem> RemovedOrderItems { get; set; }
        [JsonProperty("updated_order_items")]
        public IEnumerable<OrderItem> UpdatedOrderItems { get; set; }
        [JsonProperty("order_type")]
        public string OrderTypeStr { get; set; }
        /// <summary>
        /// Only the exact lower-case texts take_away and takeaway give Takeaway. Null, empty or any
        /// other text, such as TakeAway, falls through to Delivery.
        /// </summary>
        [JsonIgnore]
        public OrderType OrderType => OrderTypeStr == "take_away" || OrderTypeStr == "takeaway" ? OrderType.Takeaway : OrderType.Delivery;
    }
}
