/*
 * Declares async order operations keyed by integer order ids: status change, loading newly created
 * orders, checking, updating with a bool, cancelling, paying, completing, attaching orders to a
 * courier through CallCenterAttachOrderRequest, and paged filtering. Six of the nine report a bool
 * outcome.
 */
using TelviDor.CallCenterAPI.Contracts.Models;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.CallCenterAPI.Contracts.Interfaces
{
    public interface ICallCenterOrderApiService
    {
        Task<bool> ChangeCallCenterOrderStatus(int callCenterOrderId, string status);
        Task<IEnumerable<CallCenterFoodPointOrder>> LoadNewCreatedOrders();
        Task<CallCenterOrderDto> CheckOrder(int orderId);
        Task<bool> UpdateOrder(int orderId, bool status);
        Task<bool> CancelOrder(int orderId);
        Task<bool> PayDeliverOrder(int orderId);
        Task<bool> AttachOrdersToCourier(CallCenterAttachOrderRequest request);
        Task<bool> CompleteOrder(int orderId);
        /// <summary>
        /// Filters by order number and customer phone number, with currentPage and pageSize
        /// choosing the page; the list comes back wrapped in CallCenterApiParent.
        /// </summary>
        Task<CallCenterApiParent<List<CallCenterFilteredOrderDto>>> FilterOrders(string orderNumber, string customerPhoneNumber, int currentPage, int pageSize);
    }
}
