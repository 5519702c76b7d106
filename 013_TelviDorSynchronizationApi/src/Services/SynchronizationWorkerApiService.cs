/*
 * Loads the worker list from the remote service through the shared SynchronizationHttpClient.
 */
using TelviDor.Shared.Websocket;
using TelviDor.Synchronization.Api.Contracts.Interfaces;
using TelviDor.Synchronization.Api.Contracts.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.Synchronization.Api.Services
{
    public class SynchronizationWorkerApiService : ISynchronizationWorkerApiService
    {
        private readonly SynchronizationHttpClient _client;

        public SynchronizationWorkerApiService(SynchronizationHttpClient client)
        {
            _client = client;
        }

        public async Task<List<WebsocketWorker>> LoadSynchronizationWorkers()
        {            
            {
                string url = $"worker/";
                // There is no try/catch here, so a failure inside GetAsync reaches the caller as
                // an exception.
                return await _client.GetAsync<List<WebsocketWorker>>(url);
            }

        }

    }
}
