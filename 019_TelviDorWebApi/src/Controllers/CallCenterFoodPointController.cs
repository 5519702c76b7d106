/*
 * Serves the food-point connection list over HTTP from the injected store, and can first ask the
 * store to reload its connections.
 */
using TelviDor.Shared.Models;
using TelviDor.WebApi.Stores;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Controllers
{
    public class CallCenterFoodPointController : BaseController
    {
        private readonly FoodPointsStore _foodPointsStore;

        public CallCenterFoodPointController(FoodPointsStore foodPointsStore)
        {
            _foodPointsStore = foodPointsStore;
        }

        [HttpGet("food-points-list")]
        public async Task<List<CompanyConnection>> GetFoodPoints(bool reload)
        {
            // When reload is false the store's current list is returned as is; when it is true the
            // reload is awaited before the list is read.
            if(reload)
                await _foodPointsStore.ReloadFoodPointConnections();
            return await _foodPointsStore.GetFoodPointConnections();
        }
    }
}
