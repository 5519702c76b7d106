/*
 * Contract on the food-point side for orders coming from the call center: create, update, accept,
 * complete and cancel. Create and update return an ExternalOrderDto, and accept returns the domain
 * Order.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using TelviDor.WebApi.Models;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.FoodPoint
{
    public interface ICallCenterOrderHandler
    {
        Task<Result<ExternalOrderDto>> CreateOrder(OrderFromCallCenter orderFromCallCenter);
        Task<Result> CompleteOrder(CourierCompletedOrder courierCompletedOrder);
        /// <summary>
        /// CancelOrder returns a plain Task, so the caller gets no success or failure value.
        /// </summary>
        Task CancelOrder(CallCenterOrderCanceledResponse orderFromCallCenter);

        Task<Result<Order>> AcceptOrder(int orderId);
        Task<Result<ExternalOrderDto>> UpdateOrder(OrderFromCallCenter orderFromCallCenter);
    }
}
