/*
 * Contract for applying external orders that arrive through synchronization: creating and updating
 * from a SynchronizationOrderDto, and cancelling by order id with a comment.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Telvidor.Application.Contract.Models;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.FoodPoint
{
    public interface IExternalOrderHandler
    {
        Task<Result<ExternalOrderDto>> CreateOrder(SynchronizationOrderDto synchronizationOrder);
        Task<Result<ExternalOrderDto>> UpdateOrder(SynchronizationOrderDto synchronizationOrder);
        Task<Result> CancelOrder(int orderId, string comment);
    }
}
