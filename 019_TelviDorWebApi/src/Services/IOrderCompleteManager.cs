/*
 * Contract for finishing an order, either by completing it for a worker or by cancelling it from a
 * CancelOrderDto. Both return the resulting order response.
 */
using Telvidor.Application.Contract.Models;
using TelviDor.Shared;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services
{
    public interface IOrderCompleteManager
    {
        Task<Result<OrderDtoResponse>> CompleteOrder(int orderId, int workerId);
        Task<Result<OrderDtoResponse>> CancelOrder(CancelOrderDto cancelOrderDto);
    }
}
