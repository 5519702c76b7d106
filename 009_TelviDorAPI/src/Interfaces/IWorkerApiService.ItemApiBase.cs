/*
 * Extends IItemApiService<Worker> with login by code, worker creation and update from WorkerDto,
 * and listings of all workers, external workers and couriers.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IWorkerApiService : IItemApiService<Worker>
    {
        Task<Result<AuthWorkerDto>> FindWorkerByCode(LoginRequestDto loginRequestDto);
        Task<Result> CreateWorker(WorkerDto worker);
        Task<Result> UpdateWorker(WorkerDto worker);
        Task<IEnumerable<WorkerApiDto>> GetExternalWorkers();
        Task<IEnumerable<Worker>> GetAllWorkers();
        Task<IEnumerable<CourierDto>> GetAllCouriers();
    }
}
