/*
 * Declares order status-transition reports, for regular and delivery-aggregator orders, and a
 * call-center order status lookup.
 */
using System.Threading.Tasks;
using TelviDor.Shared.Responses;
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.Synchronization.Api.Contracts.Models.V2;

namespace TelviDor.Synchronization.Api.Contracts
{
    public interface ISynchronizationOrderApiServiceEx
    {
        Task<ResponseResult> StatupUpdated(int onlineOrderId, OrderStatusTransitionDto orderStatusTransitionDto);
        Task<ResponseResult> DeliveryAggregatorStatupUpdated(int onlineOrderId, OrderStatusTransitionDto orderStatusTransitionDto);
        /// <summary>
        /// Keyed by the web order id plus a version number rather than by onlineOrderId.
        /// </summary>
        Task<ResponseResult<GetCallCenterOrderStatus>> GetCallCenterOrderStatus(int webEvnovikOrderId, int version);
    }
}
