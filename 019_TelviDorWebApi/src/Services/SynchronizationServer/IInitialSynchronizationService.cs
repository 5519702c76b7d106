/*
 * Starts the initial synchronization asynchronously.
 */
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.SynchronizationServer
{
    public interface IInitialSynchronizationService
    {
        Task StartSync();
    }
}
