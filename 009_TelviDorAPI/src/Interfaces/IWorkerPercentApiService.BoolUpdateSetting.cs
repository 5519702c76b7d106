/*
 * Declares reading and updating the worker percentage setting, and fetching one worker's order
 * progress wrapped in a Result.
 */
namespace TelviDor.API.Interfaces
{
    using TelviDor.Domain.Entities;
    using TelviDor.Shared.DTO;
    using TelviDor.Shared.Responses;
    using System.Threading.Tasks;

    public interface IWorkerPercentApiService
    {
        Task<bool> UpdateSetting(WorkerPercentSetting workerPercentSetting);
        Task<WorkerPercentSetting> GetSetting();
        Task<Result<WorkerOrderProgress>> GetProgress(int workerId);
    }
}
