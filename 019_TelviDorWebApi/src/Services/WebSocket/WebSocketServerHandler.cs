/*
 * Handles text messages from WebSocket clients and relays server events to every connected client.
 * HandleMessage deserializes the JSON into a WebsocketRootRequest and picks a branch by its
 * Action. Most branches wrap the payload with a WebsocketRootRequest factory method and
 * re-broadcast it through the connections service. A table message also updates the table's busy
 * flag in the database and notifies SignalR hub clients. It is then recorded against the sending
 * connection in the container, which WebSocketConnectionsService.RemoveConnection later reads to
 * free the table. The public Send and notify methods are the outbound side: each one wraps a model
 * and broadcasts it without touching the database.
 */
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Models;
using TelviDor.WebApi.Hubs;
using TelviDor.WebApi.Infrastructure;
using TelviDor.WebApi.Models;
using TelviDor.WebApi.Services.WebSocket;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.WebSocket
{
    public class WebSocketServerHandler : IWebSocketServerHandler
    {
        private readonly WebSocketClientTableMessageContainer _webSocketClientTableMessageContainer;
        private readonly IWebSocketConnectionsService _webSocketConnectionsService;
        private readonly IHubContext<CommonHub> _hubContext;
        private readonly ILogger<WebSocketServerHandler> _logger;
        private readonly IServiceScopeFactory _serviceScopeFactory;
        public WebSocketServerHandler(WebSocketClientTableMessageContainer webSocketClientTableMessageContainer, IWebSocketConnectionsService webSocketConnectionsService, IHubContext<CommonHub> hubContext, ILogger<WebSocketServerHandler> logger, IServiceScopeFactory serviceScopeFactory)
        {
            _webSocketClientTableMessageContainer = webSocketClientTableMessageContainer;
            _webSocketConnectionsService = webSocketConnectionsService;
            _hubContext = hubContext;
            _logger = logger;
            _serviceScopeFactory = serviceScopeFactory;
        }

        /// <summary>
        /// Any exception from parsing, the database or sending is logged together with the raw JSON
        /// and is not passed to the caller.
        /// </summary>
        public async Task HandleMessage(string message, WebSocketConnection webSocketConnection)
        {
            try
            {
                await HandleInner(message, webSocketConnection);
            }
            catch (Exception ex)
            {
                _logger.LogError("Error while HandleMessage error = " + ex.Message + " json = " + message);
            }
        }
        private async Task HandleInner(string message, WebSocketConnection webSocketConnection)
        {
            // If the text is the JSON literal null, model is null. The next line then throws, and
            // the exception is caught and logged by HandleMessage.
            var model = JsonConvert.DeserializeObject<WebsocketRootRequest>(message);

            // A missing or blank Action is treated as a table message, so a payload carrying only
            // a TableMessage is still handled.
            if (string.IsNullOrWhiteSpace(model.Action))
                model.Action = "RecieveTableMessage";

            // An unrecognised Action falls to default and is ignored without logging.
            switch (model.Action)
            {
                case "RecieveTableMessage":
                    await HadleTableMessage(model.TableMessage, webSocketConnection);
                    break;
                case "RecieveSwapTable":
                    await HadleSwapMessage(model.SwapTableRequest);
                    break;
                case "OrderCancelOrComplete":
                    await HandleCompleteOrCancelMessage(model.CancelOrCompleteOrderRequest);
                    break;
                case "RestoredOrder":
                    await HandleRestoredOrder(model.RestoredOrder);
                    break;
                case "ShiftChanged":
                    await HandleShift();
                    break;
                default:
                    break;
            }
        }
        private async Task HandleCompleteOrCancelMessage(CancelOrCompleteOrderRequest model) => await _webSocketConnectionsService.SendToAllAsync(WebsocketRootRequest.CreateForCancelOrComplete(model));
        /// <summary>
        /// The steps run in order: database update, SignalR broadcast, WebSocket broadcast (which
        /// also reaches the sender), then recording. If the database save throws, no client is
        /// notified and nothing is recorded for the connection.
        /// </summary>
        private async Task HadleTableMessage(TableMessage tableMessage, WebSocketConnection webSocketConnection)
        {
            await ChangeTableStatus(tableMessage);
            await _hubContext.Clients.All.SendAsync("RecieveTableMessage", tableMessage);
            await _webSocketConnectionsService.SendToAllAsync(WebsocketRootRequest.CreateForTableMessage(tableMessage));
            // The message is stored under the connection's Id. When that socket disconnects,
            // RemoveConnection can check whether this connection left the table busy.
            _webSocketClientTableMessageContainer.AddConnection(webSocketConnection.Id, tableMessage);
        }

        private async Task HandleShift() => await _webSocketConnectionsService.SendToAllAsync(WebsocketRootRequest.CreateForShiftChanged());
        private async Task HadleSwapMessage(SwapTableRequest swapTable) => await _webSocketConnectionsService.SendToAllAsync(WebsocketRootRequest.CreateForSwap(swapTable));
        private async Task HandlePrintOrderMessage(int id) => await _webSocketConnectionsService.SendToAllAsync(WebsocketRootRequest.CreateForPrintOrder(id));
        private async Task HandleRestoredOrder(Shared.DTO.RestoredOrder model) => await _webSocketConnectionsService.SendToAllAsync(WebsocketRootRequest.CreateForRestoredOrder(model));
        /// <summary>
        /// The same untracked, single-column update as in RemoveConnection is used here. If no
        /// TableStates row matches TableId, nothing is saved, but the caller still broadcasts the
        /// message.
        /// </summary>
        private async Task ChangeTableStatus(Shared.Models.TableMessage message)
        {
            using var scope = _serviceScopeFactory.CreateScope();
            using var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();
            var state = await db.TableStates.AsNoTracking().FirstOrDefaultAsync(x => x.TableModelId == message.TableId);
            if (state != null)
            {
                state.IsTableBussy = message.IsBusy;
                db.Entry(state).Property(x => x.IsTableBussy).IsModified = true;
                await db.SaveChangesAsync();
            }
        }

        /// <summary>
        /// The outbound methods below each wrap their argument in a WebsocketRootRequest envelope
        /// and send it to every registered connection. None of them reads or writes the database.
        /// </summary>
        public async Task SendFoodPointConnectionState(Shared.Models.FoodPointConnection connectionstate) => await _webSocketConnectionsService.SendToAllAsync(WebsocketRootRequest.CreateForFoodPointConnectionState(connectionstate));
        public async Task SendFoodPointOrder(Shared.DTO.CallCenterOrderDTO orderDTO) => await _webSocketConnectionsService.SendToAllAsync(WebsocketRootRequest.CreateForFoodPointOrder(orderDTO));
        public async Task SendCallCenterOrder(Shared.DTO.CallCenterOrderDTO orderDTO) => await _webSocketConnectionsService.SendToAllAsync(WebsocketRootRequest.CreateForCallCenterOrder(orderDTO));
        /// <summary>
        /// Despite the method name, the print command goes to all registered connections, not to a
        /// single target.
        /// </summary>
        public async Task SendPrintCommandToMainApplication(int id) => await _webSocketConnectionsService.SendToAllAsync(WebsocketRootRequest.CreateForPrintOrder(id));
        public async Task ChangeOrderStatusModel(ChangeOrderStatusModel model) => await _webSocketConnectionsService.SendToAllAsync(WebsocketRootRequest.CreateForChangeOrderStatus(model));
        public async Task FoodPointClosedOrder(OrderFromFoodPointClosed model) => await _webSocketConnectionsService.SendToAllAsync(WebsocketRootRequest.CreateForOrderFromFoodPointClosed(model));
        public async Task ProductNotInsale(ProductsNotInSaleModel model) => await _webSocketConnectionsService.SendToAllAsync(WebsocketRootRequest.CreateForProductNotInSale(model));
        public async Task SendOrderRestored(Shared.DTO.RestoredOrder order) => await _webSocketConnectionsService.SendToAllAsync(WebsocketRootRequest.CreateForRestoredOrder(order));
        public async Task SendOrderCreatedOrUpdatedFromMobile(Shared.DTO.TableModelDTO model) => await _webSocketConnectionsService.SendToAllAsync(WebsocketRootRequest.CreateForOrderMobile(model));
        /// <summary>
        /// This produces the same frame as the incoming "ShiftChanged" action branch, so
        /// server-side and client-originated shift changes look identical to receivers.
        /// </summary>
        public async Task SendShiftChanged() => await _webSocketConnectionsService.SendToAllAsync(WebsocketRootRequest.CreateForShiftChanged());
    }
}
