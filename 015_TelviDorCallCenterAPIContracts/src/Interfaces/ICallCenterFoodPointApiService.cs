/*
 * Declares one async call that returns a collection of FoodPoint items.
 */
using TelviDor.Shared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.CallCenterAPI.Contracts.Interfaces
{
    public interface ICallCenterFoodPointApiService
    {
        Task<IEnumerable<FoodPoint>> GetFoodPoints();

    }
}
