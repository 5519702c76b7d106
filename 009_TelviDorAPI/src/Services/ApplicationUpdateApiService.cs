/*
 * Queries the updater service's last-patch endpoint for one patch type, sends the given key as a
 * query parameter, and returns the body parsed as a Patch.
 */
using TelviDor.API.Interfaces;
using TelviDor.Shared.Models;
using System.Threading.Tasks;

namespace TelviDor.API.Services
{
    public class ApplicationUpdateApiService : IApplicationUpdateApiService
    {
        private readonly UpdaterHttpClient _client;
        public ApplicationUpdateApiService(UpdaterHttpClient httpClient) => _client = httpClient;

        public async Task<Patch> GetCurrentApplicationBuildVersion(string type, string key)
        {
            var url = $"last-patch/?patch_type={type}&key={key}";
            return await _client.GetAsync<Patch>(url);
        }
    }
}
