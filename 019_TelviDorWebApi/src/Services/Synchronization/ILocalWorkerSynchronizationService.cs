/*
 * Asynchronously fetches workers as WorkerApiDto objects.
 */
using TelviDor.Shared.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.Synchronization
{
    public interface ILocalWorkerSynchronizationService
    {
        Task<IEnumerable<WorkerApiDto>> GetWorkers();
    }
}
