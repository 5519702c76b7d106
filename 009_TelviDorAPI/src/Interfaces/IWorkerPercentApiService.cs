/*
 * Declares reading a worker's order progress by worker id, plus reading and updating the single
 * WorkerPercentSetting.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IWorkerPercentApiService
    {
        Task<Result<WorkerOrderProgress>> GetProgress(int workerId);
        Task<WorkerPercentSetting> GetSetting();
        Task<Result> UpdateSetting(WorkerPercentSetting workerPercentSetting);
    }
}
