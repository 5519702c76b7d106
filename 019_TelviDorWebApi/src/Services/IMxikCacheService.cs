using TelviDor.Domain.Entities;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services
{
    /// <summary>
    /// Caches MXIK prefixes and reloads them from WebEvnovik.
    /// </summary>
    public interface IMxikCacheService
    {
        Task<IEnumerable<MxikPrefix>> GetMxikPrefixes();

        /// <summary>
        /// Fetches fresh data, and a failure is returned as a Result.
        /// </summary>
        Task<Result> LoadMxikDataFromWebEvnovik();
    }
}
