/*
 * Declares updating an order from a DTO, with terminalToken optional and null by default. The
 * result pairs UpdatedOrderResponse with CreatedOrUpdatedErrorResult.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Telvidor.Application.Contract.Models;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IOrderUpdateService
    {
        Task<ResultWithError<UpdatedOrderResponse, CreatedOrUpdatedErrorResult>> UpdateOrder(IOrderUpdateDto updateOrderDto, string terminalToken = null);
    }
}
