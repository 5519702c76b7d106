/*
 * Contract with one asynchronous call, SyncMP, which takes an integer id.
 */
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services
{
    public interface IMPSynchronizationService
    {
        Task SyncMP(int id);
    }
}
