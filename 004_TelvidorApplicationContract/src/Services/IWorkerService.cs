using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    /// <summary>
    /// Workers: log-in by code, and their list, create, update and delete.
    /// </summary>
    public interface IWorkerService
    {
        /// <summary>
        /// A wrong or empty code comes back as a failed Result (EntityNotFound).
        /// </summary>
        Task<Result<AuthWorkerDto>> Login(string code);
        Task<PaginationObject<Worker>> GetWorkers(int currentPage, int pageSize, string searchingString);
        Task<IEnumerable<Worker>> GetAll();
        Task<IEnumerable<CourierDto>> GetCouriers();
        Task<Result> CreateWorker(WorkerDto dto);
        Task<Result> UpdateWorker(WorkerDto dto);
        Task<Result> DeleteWorker(int id);
    }
}
