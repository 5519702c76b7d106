/*
 * Declares one async call that creates or updates a provider from a CallCenterProviderDto and
 * returns it inside a Result.
 */
using TelviDor.CallCenterAPI.Contracts.Models;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace TelviDor.CallCenterAPI.Contracts.Interfaces
{
   public interface ICallCenterProviderApiService
    {
        Task<Result<CallCenterProviderDto>> CreateOrUpdateProvider(CallCenterProviderDto callCenterProviderDto);
    }
}
