/*
 * Builds the single message envelope sent over a websocket: an Action string names the event, and
 * at most one payload property is filled. Each static factory sets Action plus its matching
 * payload and leaves every other property at its default, so a reader checks Action to know which
 * field holds data.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using Newtonsoft.Json;

namespace TelviDor.WebApi.Models
{
	public class WebsocketRootRequest
    {
        /// <summary>
        /// Only Action and the next three payloads carry snake_case JSON names; the other
        /// properties serialize under their C# names.
        /// </summary>
        [JsonProperty("action")]
        public string Action { get; set; }
        [JsonProperty("table_message")]
        public TableMessage TableMessage { get; set; }
        [JsonProperty("swap_table_request")]
        public SwapTableRequest SwapTableRequest { get; set; }
        [JsonProperty("cancel_or_complete_order_request")]
        public CancelOrCompleteOrderRequest CancelOrCompleteOrderRequest { get; set; }
        public CallCenterOrderDTO CallCenterOrderDTO { get; set; }
        public FoodPointConnection FoodPointConnection { get; set; }
        public OrderFromFoodPointClosed OrderFromFoodPointClosed { get; set; }
        public ChangeOrderStatusModel ChangeOrderStatusModel { get; set; }
        public ProductsNotInSaleModel ProductsNotInSaleModel { get; set; }
        public TableModelDTO TableModelDTO { get; set; }
        public RestoredOrder RestoredOrder { get; set; }
        public ClosedCallCenterOrder ClosedCallCenterOrder { get; set; }
        /// <summary>
        /// A plain int, so every message other than PrintOrder carries 0 here.
        /// </summary>
        public int PrintOrderEvent { get; set; }

        /// <summary>
        /// Each Action text is a literal spelled exactly as written here, including Recieve, and
        /// renaming one changes what every such message carries.
        /// </summary>
        public static WebsocketRootRequest CreateForTableMessage(TableMessage tableMessage)
            => new WebsocketRootRequest { Action = "RecieveTableMessage", TableMessage = tableMessage };

        public static WebsocketRootRequest CreateForSwap(SwapTableRequest swap)
            => new WebsocketRootRequest { Action = "RecieveSwapTable", SwapTableRequest = swap };

        public static WebsocketRootRequest CreateForCancelOrComplete(CancelOrCompleteOrderRequest cancelOrCompleteOrderRequest)
            => new WebsocketRootRequest { Action = "OrderCancelOrComplete", CancelOrCompleteOrderRequest = cancelOrCompleteOrderRequest };

        /// <summary>
        /// Carries no payload; the event name alone makes up the message.
        /// </summary>
        public static WebsocketRootRequest CreateForShiftChanged()
            => new WebsocketRootRequest { Action = "ShiftChanged" };

        public static WebsocketRootRequest CreateForPrintOrder(int id)
            => new WebsocketRootRequest { Action = "PrintOrder", PrintOrderEvent = id };

        public static WebsocketRootRequest CreateForFoodPointConnectionState(FoodPointConnection foodPointConnection)
            => new WebsocketRootRequest { Action = "FoodPointConnectionChanged", FoodPointConnection = foodPointConnection };

        /// <summary>
        /// This factory and CreateForCallCenterOrder fill the same CallCenterOrderDTO property, so
        /// only Action tells the two apart.
        /// </summary>
        public static WebsocketRootRequest CreateForFoodPointOrder(CallCenterOrderDTO order)
            => new WebsocketRootRequest { Action = "FoodPointOrder", CallCenterOrderDTO = order };

        public static WebsocketRootRequest CreateForCallCenterOrder(CallCenterOrderDTO order)
            => new WebsocketRootRequest { Action = "CallCenterOrder", CallCenterOrderDTO = order };

        public static WebsocketRootRequest CreateForChangeOrderStatus(ChangeOrderStatusModel model)
            => new WebsocketRootRequest { Action = "ChangeOrderStatusModel", ChangeOrderStatusModel = model };

        public static WebsocketRootRequest CreateForOrderFromFoodPointClosed(OrderFromFoodPointClosed model)
            => new WebsocketRootRequest { Action = "OrderFromFoodPointClosed", OrderFromFoodPointClosed = model };

        public static WebsocketRootRequest CreateForProductNotInSale(ProductsNotInSaleModel model)
            => new WebsocketRootRequest { Action = "ProductNotInSale", ProductsNotInSaleModel = model };

        public static WebsocketRootRequest CreateForRestoredOrder(RestoredOrder model)
            => new WebsocketRootRequest { Action = "RestoredOrder", RestoredOrder = model };

        /// <summary>
        /// Carries a TableModelDTO under the Action OrderFromMobile.
        /// </summary>
        public static WebsocketRootRequest CreateForOrderMobile(TableModelDTO model)
            => new WebsocketRootRequest { Action = "OrderFromMobile", TableModelDTO = model };
    }
}
