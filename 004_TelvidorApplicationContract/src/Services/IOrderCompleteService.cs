/*
 * Declares completing an order by id for a worker, with the completion response wrapped in a
 * Result.
 */
using TelviDor.Shared.Responses;
using Telvidor.Application.Contract.Models;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IOrderCompleteService
    {
        Task<Result<CompleteOrderResponse>> CompleteOrder(int orderId, int workerId);
    }
}
