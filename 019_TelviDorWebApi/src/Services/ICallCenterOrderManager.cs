/*
 * Contract for creating and updating orders from a complete call-center DTO. Each call returns
 * either the order response or a CreatedOrUpdatedErrorResult describing the failure.
 */
using Telvidor.Application.Contract.Models;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;


namespace TelviDor.WebApi.Services
{
    public interface ICallCenterOrderManager
    {
        Task<ResultWithError<IOrderResponse, CreatedOrUpdatedErrorResult>> CreateOrder(CompleteCallCenterOrderDto completeCallCenterOrderDto);
        Task<ResultWithError<UpdatedOrderResponse, CreatedOrUpdatedErrorResult>> UpdateOrder(CompleteCallCenterOrderDto completeCallCenterOrderDto);
    }
}
