/*
 * Asynchronously fetches a CriticalPatch.
 */
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.Http
{
    public interface ITelvidorUpdateService
    {
        Task<CriticalPatch> GetCriticalPatch();
    }
}
