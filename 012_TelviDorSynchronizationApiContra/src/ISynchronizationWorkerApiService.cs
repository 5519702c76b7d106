/*
 * Declares one call that loads the workers to synchronize as a list of websocket records.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelviDor.Shared.Websocket;

namespace TelviDor.Synchronization.Api.Contracts
{
    public interface ISynchronizationWorkerApiService
    {
        Task<List<WebsocketWorker>> LoadSynchronizationWorkers();
    }
}
