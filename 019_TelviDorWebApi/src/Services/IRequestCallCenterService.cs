/*
 * Sends orders and their closed or on-the-way state to the call center.
 */
using TelviDor.Shared.Models;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services
{
    public interface IRequestCallCenterService
    {
        /// <summary>
        /// Exposes connectivity as a property, and only the order send is awaitable.
        /// </summary>
        bool HasInternet { get; }
        Task SendOrderToCallCenterServer(FoodPointOrder foodPointOrder, bool isUpdate);
        void SendOrderClosedState(int orderId);
        void SendOrderOnTheWayState(int orderId);
        void SubscribeWebSocketMessages();
    }
}
