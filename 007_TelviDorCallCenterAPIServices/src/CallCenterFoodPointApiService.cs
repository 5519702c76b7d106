/*
 * Fetches the food points from the call-center API, filtering by org_type in the query string, and
 * returns the Results list of the envelope. A non-2xx status or an unparseable body throws from
 * CallCenterHttpClient.GetAsync and reaches the caller.
 */
using TelviDor.CallCenterAPI.Contracts.Interfaces;
using TelviDor.Shared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.CallCenterAPI.Services
{
    public class CallCenterFoodPointApiService : ICallCenterFoodPointApiService
    {
        private readonly CallCenterHttpClient _client;

        public CallCenterFoodPointApiService(CallCenterHttpClient client)
        {
            _client = client;
        }

        public async Task<IEnumerable<FoodPoint>> GetFoodPoints()
        {
            var uri = "food_points/?org_type=food_point";
            var result = await _client.GetAsync<CallCenterApiParent<IEnumerable<FoodPoint>>>(uri);
            return result.Results;
        }
    }
}
