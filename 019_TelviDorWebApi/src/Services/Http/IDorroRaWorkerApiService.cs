using System.Collections.Generic;
using System.Threading.Tasks;
using TelviDor.Shared.DTO;

namespace TelviDor.WebApi.Services.Http
{
    /// <summary>
    /// Gets the worker list from the DorroRa API.
    /// </summary>
    public interface IDorroRaWorkerApiService
    {
        Task<IEnumerable<WorkerApiDto>> GetDorroRaWorkers();
    }
}
