/*
 * Handles incoming websocket messages and pushes server events to clients, such as connection
 * state, orders, status changes, products not in sale, shift changes and print commands.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.WebApi.Infrastructure;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.WebSocket
{
    public interface IWebSocketServerHandler
    {
        /// <summary>
        /// The only inbound member; it receives the raw message text together with the connection
        /// it arrived on.
        /// </summary>
        Task HandleMessage(string message, WebSocketConnection webSocketConnection);

        /// <summary>
        /// The outbound members each take the model to push, apart from SendShiftChanged, which
        /// takes nothing, and SendPrintCommandToMainApplication, which takes an int id.
        /// </summary>
        Task SendFoodPointConnectionState(FoodPointConnection connectionstate);

        Task SendFoodPointOrder(CallCenterOrderDTO orderDTO);

        Task SendCallCenterOrder(CallCenterOrderDTO orderDTO);

        Task SendOrderRestored(RestoredOrder order);

        Task ChangeOrderStatusModel(ChangeOrderStatusModel model);

        Task FoodPointClosedOrder(OrderFromFoodPointClosed model);

        Task ProductNotInsale(ProductsNotInSaleModel model);
        Task SendOrderCreatedOrUpdatedFromMobile(TableModelDTO model);
        Task SendShiftChanged();
        Task SendPrintCommandToMainApplication(int id);
    }
}
