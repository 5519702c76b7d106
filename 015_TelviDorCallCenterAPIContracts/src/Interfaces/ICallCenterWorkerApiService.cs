/*
 * Declares async worker operations on CallCenterWorkerDto: create and update return the DTO in a
 * Result, delete takes the whole DTO rather than an id, and SyncWokrers sends a batch and gets a
 * collection back.
 */
using TelviDor.CallCenterAPI.Contracts.Models;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.CallCenterAPI.Contracts.Interfaces
{
    public interface ICallCenterWorkerApiService
    {
        Task<Result<CallCenterWorkerDto>> CreateWorker(CallCenterWorkerDto workerDto);
        Task<Result<CallCenterWorkerDto>> UpdateWorker(CallCenterWorkerDto workerDto);
        Task<Result> DeleteWorker(CallCenterWorkerDto workerDto);
        Task<IEnumerable<CallCenterWorkerDto>> SyncWokrers(IEnumerable<CallCenterWorkerDto> workerDtos);
    }
}
