/*
 * Declares the worker-shift lifecycle, with each method returning a Result. A shift is opened with
 * a terminal token and a cash amount. It is validated and then completed with cash and a comment.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IShiftService
    {
        Task<Result<WorkerShift>> CompleteWorkerShift(int workerId, string terminalToken, decimal amountInCash, string comment);
        Task<Result<ActiveShiftDto>> OpenWorkerShift(int workerId, string terminalToken, decimal amountInCash);
        Task<Result<WorkerShift>> ValidateCompletingWorkerShift(int workerId, string terminalToken);
        /// <summary>
        /// Same signature as IShiftQueryService.GetAppropriateShift.
        /// </summary>
        Task<Result<ActiveShiftDto>> GetAppropriateShift(int workerId);
    }
}
