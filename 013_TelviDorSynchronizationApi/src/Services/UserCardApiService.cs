/*
 * Sends a user card to the remote service as a JSON PUT and reports whether the call succeeded.
 */
using TelviDor.Synchronization.Api.Contracts.Interfaces;
using TelviDor.Synchronization.Api.Contracts.Models;
using Newtonsoft.Json;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelviDor.Synchronization.Api.Services
{
    public class UserCardApiService : IUserCardApiService
    {
        private readonly SynchronizationHttpClient _client;

        public UserCardApiService(SynchronizationHttpClient client)
        {
            _client = client;
        }

        public async Task<bool> MakeUserCardRequest(UserCardSync userCardSync)
        {

            var body = JsonConvert.SerializeObject(userCardSync);
            var result = await _client.PutAsync("", new StringContent(body, Encoding.UTF8, "application/json"));
            // Success depends only on the status code, and the response body is never read.
            // Exceptions from PutAsync are not caught and reach the caller.
            return result.IsSuccessStatusCode;

        }
    }
}
