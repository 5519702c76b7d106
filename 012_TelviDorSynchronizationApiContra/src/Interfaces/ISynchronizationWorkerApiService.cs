/*
 * Declares one async call that loads the workers as a list of WebsocketWorker items.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelviDor.Shared.Websocket;

namespace TelviDor.Synchronization.Api.Contracts.Interfaces
{
    public interface ISynchronizationWorkerApiService
    {
        Task<List<WebsocketWorker>> LoadSynchronizationWorkers();
    }
}
