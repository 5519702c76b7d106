/*
 * Binds one incoming message envelope in which an action string and many optional payload sections
 * sit side by side. A given message fills only some sections, and the rest keep their defaults.
 * Build pulls the order-related sections into a FromCallCenterModel, and IsFoodPointStatusChanged
 * flags a status update. CallCenterApiParent wraps a counted result set, and CallCenterCategory
 * binds a category with its nested products.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelviDor.Domain.Entities;
using Newtonsoft.Json;

namespace TelviDor.Shared.Models
{
    public class RootFromCallCenterModel
    {
        [JsonProperty("desktop_id")]
        public int MyOrderId { get; set; }
        [JsonProperty("web_order_id")]
        public int ArticulId { get; set; }
        [JsonProperty("msg")]
        public string NoProductsInSaleMessage { get; set; }
        /// <summary>
        /// Bound from the id key as a list of ints, unlike pk below, which accepts any shape.
        /// </summary>
        [JsonProperty("id")]
        public IEnumerable<int> Ids { get; set; }
        [JsonProperty("order_id")]
        public int OrderArticulId { get; set; }
        /// <summary>
        /// Typed as object so pk can hold either one id or several. Readers must check the runtime
        /// type before they use it.
        /// </summary>
        [JsonProperty("pk")]
        public object DeletedIdOrIds { get; set; }
        [JsonProperty("action")]
        public string Action { get; set; }
        [JsonProperty("ingredient")]
        public IEnumerable<IngredientServerResponse> Ingredient { get; set; }
        [JsonProperty("recipe")]
        public IEnumerable<RecipeResponse> Recipe { get; set; }
        [JsonProperty("recipe_items")]
        public IEnumerable<RecipeItemResponse> RecipeItems { get; set; }
        [JsonProperty("product")]
        public IEnumerable<CallCenterProduct> Product { get; set; }
        [JsonProperty("category")]
        public IEnumerable<CallCenterCategory> Category { get; set; }
        [JsonProperty("order")]
        public ICollection<CallCenterFoodPointOrder> Order { get; set; }
        [JsonProperty("order_items")]
        public ICollection<CallCenterFoodPointOrderItem> OrderItem { get; set; }
        [JsonProperty("org_type")]
        public string OrgType { get; set; }
        [JsonProperty("call_center_order_id")]
        public int OrderIdFromCallCenter { get; set; }
        [JsonProperty("food_point_id")]
        public int FoodPointId { get; set; }
        [JsonProperty("status")]
        public string Status { get; set; }
        [JsonProperty("order_status")]
        public string OrderStatus { get; set; }
        [JsonProperty("removed_order_items")]
        public IEnumerable<OrderItem> RemovedOrderItems { get; set; }
        [JsonProperty("updated_order_items")]
        public IEnumerable<OrderItem> UpdatedOrderItems { get; set; }
        [JsonProperty("completed_order")]
        public OrderCompletedByCourier OrderCompletedByCourier { get; set; }
        [JsonProperty("accepted_from_food_point")]
        public AcceptedFromFoodPoint AcceptedFromFoodPoint { get; set; }

        /// <summary>
        /// True only when a non-zero food_point_id and a non-empty status both arrived; a
        /// whitespace-only status still counts. There is no JsonIgnore, so it is written out on
        /// serialization.
        /// </summary>
        public bool IsFoodPointStatusChanged => FoodPointId !=0 && !string.IsNullOrEmpty(Status);

        /// <summary>
        /// Takes only the first element of order and drops any others; a null order list gives a
        /// null Order. Collections are assigned by reference, not copied. This class has no
        /// order_type, so the result's OrderTypeStr stays null and its OrderType reads as Delivery.
        /// </summary>
        public FromCallCenterModel Build()
        {
            var request = new FromCallCenterModel {Order = Order?.FirstOrDefault()};
            request.OrderItem = OrderItem;
            request.OrgType = OrgType;
            request.OrderIdFromCallCenter = OrderIdFromCallCenter;
            request.RemovedOrderItems = RemovedOrderItems;
            request.UpdatedOrderItems = UpdatedOrderItems;
            return request;
        }
    }

    /// <summary>
    /// Generic envelope for a counted result set. Count and Results have no JsonProperty and bind
    /// by case-insensitive name.
    /// </summary>
    public class CallCenterApiParent<T>
    {
        public int Count { get; set; }
        public T Results { get; set; }
    }

    public class CallCenterCategory
    {
        public int Id { get; set; }
        public string Title { get; set; }
        [JsonProperty("image")]
        public string Image { get; set; }
        [JsonProperty("is_show")]
        public bool DisplayGlobally { get; set; }
        /// <summary>
        /// Null when parent is absent or null in the JSON.
        /// </summary>
        [JsonProperty("parent")]
        public int? ParentId { get; set; }
        [JsonProperty("product_obj")]
        public IEnumerable<CallCenterProduct> Products { get; set; }
    }
}
