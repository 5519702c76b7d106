/*
 * Contract for making a shift withdraw transaction from a CreateShiftTransactionDto, which returns
 * a Result.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services
{
    public interface IWidthdrawTransactionService
    {
        Task<Result> MakeTransaction(CreateShiftTransactionDto createShiftTransactionDto);
    }
}
