/*
 * Declares shift queries covering active shifts for all workers, a date-ranged paged list, one
 * shift's transaction detail, and per-worker or per-shift lookups wrapped in Result.
 */
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IShiftQueryService
    {
        Task<List<ActiveShiftDto>> GetAllActiveWorkerShifts();
        Task<PaginationWorkerShiftObject<GetWorkerShiftDto>> GetWorkerShifts(DateTime fromDate, DateTime toDate, int currentPage, int pageSize);
        Task<WorkerShiftTransactionDto> GetWorkerShiftDetail(int workerShiftId);
        Task<Result<ActiveShiftDto>> GetAppropriateShift(int workerId);
        /// <summary>
        /// The generateItems flag and the caller's worker id travel beside shiftId rather than in a
        /// query object.
        /// </summary>
        Task<Result<ShiftOverallResponse>> GetDetailedWorkerShiftData(int shiftId, bool generateItems, int currentWorkerId);
    }
}
