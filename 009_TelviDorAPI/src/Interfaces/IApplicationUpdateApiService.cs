/*
 * Declares one asynchronous lookup that returns a Patch for a given type and key.
 */
using TelviDor.Shared.Models;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IApplicationUpdateApiService
    {
        Task<Patch> GetCurrentApplicationBuildVersion(string type, string key);
    }
}
