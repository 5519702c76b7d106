/*
 * Declares one asynchronous operation that turns a SynchronizationRequest into a
 * SynchronizationResponse.
 */
using System.Threading.Tasks;
using TelviDor.Synchronization.Api.Contracts.Models;

namespace TelviDor.Synchronization.Api
{
    public interface ISynchronizationBaseApiService
    {
        Task<SynchronizationResponse> MakeRequest(SynchronizationRequest synchronizationRequest);
    }
}
