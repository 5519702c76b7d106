/*
 * Declares one asynchronous lookup of food point company connections, taking a reload flag that
 * every caller must pass.
 */
using TelviDor.Shared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface ICallCenterFoodPointApiService
    {
        Task<IEnumerable<CompanyConnection>> GetFoodPoints(bool reload);
    }
}
