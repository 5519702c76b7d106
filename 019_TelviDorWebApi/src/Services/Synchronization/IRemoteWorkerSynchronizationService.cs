/*
 * Declares a single parameterless async call that synchronizes remote workers.
 */
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.Synchronization
{
    public interface IRemoteWorkerSynchronizationService
    {
        Task SynchronizeRemoteWorkers();
    }
}
