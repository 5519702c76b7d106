/*
 * Loads the category list from the remote service through the shared SynchronizationHttpClient.
 */
using TelviDor.Shared.Websocket;
using TelviDor.Synchronization.Api.Contracts.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.Synchronization.Api.Services
{
    public class SynchronizationCategoryApiService : ISynchronizationCategoryApiService
    {
        private readonly SynchronizationHttpClient _client;

        public SynchronizationCategoryApiService(SynchronizationHttpClient client)
        {
            _client = client;
        }

        /// <summary>
        /// There is no try/catch, so any exception from GetAsync reaches the caller unchanged.
        /// </summary>
        public async Task<List<WebsocketCategory>> LoadSynchronizationCategories()
        {           
            {
                string url = $"category/";
                return await _client.GetAsync<List<WebsocketCategory>>(url);
            }

        }
    }
}
