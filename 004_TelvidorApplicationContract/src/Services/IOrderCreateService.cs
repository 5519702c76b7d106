/*
 * Declares order creation, which returns a ResultWithError that pairs IOrderResponse with the
 * CreatedOrUpdatedErrorResult error type.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Telvidor.Application.Contract.Models;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IOrderCreateService
    {
        Task<ResultWithError<IOrderResponse, CreatedOrUpdatedErrorResult>> CreateOrder(IOrderCreateDto createOrderDto);
    }
}
