/*
 * Fetches the food-point list from the server through the shared TelviDorHttpClient. The reload
 * flag is interpolated into the query string as True or False.
 */
using TelviDor.API.Interfaces;
using TelviDor.Shared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Services
{
    public class CallCenterFoodPointApiService : ICallCenterFoodPointApiService
    {
        private readonly TelviDorHttpClient _client;

        public CallCenterFoodPointApiService(TelviDorHttpClient client) => _client = client;

        public async Task<IEnumerable<CompanyConnection>> GetFoodPoints(bool reload)
        {
            // The generic GetAsync deserializes the body whatever the status code.
            return await _client.GetAsync<IEnumerable<CompanyConnection>>($"CallCenterFoodPoint/food-points-list?reload={reload}");
        }
    }
}
