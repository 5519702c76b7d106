/*
 * Reacts to a food point order being closed or going on the way.
 */
using TelviDor.Shared.Models;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using Websocket.Client;

namespace TelviDor.WebApi.Services.WebSocket.Handlers
{
    public interface IWebsocketFoodPointOrderStatusChangedMessageHandler
    {
        Task FoodPointOrderHasBeenClosed(int orderId);
        /// <summary>
        /// Both handlers identify the order only by its id.
        /// </summary>
        Task FoodPointOrderChangedStatusOnTheWay(int orderId);
    }
}
