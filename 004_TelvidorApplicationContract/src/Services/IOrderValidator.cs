/*
 * Declares one check of an order-creation DTO, which reports its outcome as a Result.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IOrderValidator
    {
        Task<Result> Validate(IOrderCreateDto order);
    }
}
