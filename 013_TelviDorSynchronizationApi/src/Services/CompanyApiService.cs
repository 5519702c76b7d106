/*
 * Fetches the company connection list with one GET through the typed SynchronizationHttpClient.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using TelviDor.Synchronization.Api.Contracts.Interfaces;
using TelviDor.Synchronization.Api.Contracts.Models;
using Newtonsoft.Json;

namespace TelviDor.Synchronization.Api.Services
{
    public class CompanyApiService : ICompanyApiService
    {
        private readonly SynchronizationHttpClient _client;

        public CompanyApiService(SynchronizationHttpClient client)
        {
            _client = client;
        }

        public async Task<List<CompanyConnection>> GetCompanyConnectionsList()
        {
            var uri = "company/connections";
            return await _client.GetAsync<List<CompanyConnection>>(uri);
        }
    }
}
