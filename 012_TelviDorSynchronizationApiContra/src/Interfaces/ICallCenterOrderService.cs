/*
 * Declares call-center order calls: create, update, mark accepted, cancel, and a paged search.
 * Every call except creation addresses an existing order by onlineOrderId.
 */
using System.Threading.Tasks;
using TelviDor.Shared.DTO;
using TelviDor.Synchronization.Api.Contracts.Models;

namespace TelviDor.Synchronization.Api.Contracts.Interfaces
{
    public interface ICallCenterOrderService
    {
        Task<ResponseResult<CallCenterOrderResponse>> CreateOrder(FromCallCenterOrder fromCallCenterOrder);
        Task<ResponseResult<CallCenterOrderResponse>> UpdateOrder(int onlineOrderId, FromCallCenterOrder fromCallCenterOrder);
        Task<ResponseResult> CallCenterOrderAccepted(int onlineOrderId, CallCenterOrderAcceptedV2Dto orderAccepted);
        Task<ResponseResult> CancelCallCenterOrder(int onlineOrderId, CancelCallCenterOrder order);
        /// <summary>
        /// Searches by order number and customer phone, and returns the single page selected by
        /// currentPage and pageSize.
        /// </summary>
        Task<PagedResponseResult<CallCenterFilteredOrderDto>> FilterOrders(string orderNumber, string customerPhoneNumber, int currentPage, int pageSize);
    }
}
