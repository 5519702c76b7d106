/*
 * Declares worker calls on top of the generic get and delete contract for Worker: login by code
 * (returning an AuthWorkerDto inside a Result), create, update, and listing workers, couriers and
 * external workers.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;

namespace TelviDor.API.Interfaces
{
    public interface IWorkerApiService : IGetAndDeleteApiService<Worker>
    {
        Task<Result<AuthWorkerDto>> FindWorkerByCode(LoginRequestDto loginRequestDto);

        Task<Result> UpdateWorker(WorkerDto worker);

        Task<Result> CreateWorker(WorkerDto worker);

        Task<IEnumerable<Worker>> GetAllWorkers();

        Task<IEnumerable<CourierDto>> GetAllCouriers();

        Task<IEnumerable<WorkerApiDto>> GetExternalWorkers();
    }
}
