/*
 * Declares one call that cancels an order described by a DTO and returns the cancel response in a
 * Result.
 */
using TelviDor.Shared.Responses;
using Telvidor.Application.Contract.Models;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IOrderCancelService
    {
        Task<Result<OrderCancelResponse>> Cancel(CancelOrderDto cancelOrderDto);
    }
}
