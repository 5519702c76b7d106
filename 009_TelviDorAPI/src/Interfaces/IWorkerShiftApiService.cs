/*
 * Declares reassigning the terminal of a worker shift, identified by id, with the details in a
 * DTO.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IWorkerShiftApiService
    {
        Task<Result> UpdateWorkerShiftTerminal(int workerShiftId, UpdateWorkerShiftTerminalDto updateWorkerShiftTerminalDto);
    }
}
