/*
 * Declares two CreateOrUpdateShift overloads, picked at compile time by argument type, ShiftSync
 * or WorkerShiftSync, each answered in a Result.
 */
using System.Threading.Tasks;
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.Shared.Responses;

namespace TelviDor.Synchronization.Api.Contracts.Interfaces
{
    public interface IRemoteShiftApiService
    {
        Task<Result<ShiftSync>> CreateOrUpdateShift(ShiftSync shiftSync);
        Task<Result<WorkerShiftSync>> CreateOrUpdateShift(WorkerShiftSync shiftSync);
    }
}
