/*
 * Declares cancelling an income by id for a worker and CapitializeIncome from a DTO; both return
 * the Income entity inside a Result.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IIncomeService
    {
        Task<Result<Income>> CancelIncome(int incomeId, int workerId);
        Task<Result<Income>> CapitializeIncome(IncomeDto incomeDto);
    }
}
