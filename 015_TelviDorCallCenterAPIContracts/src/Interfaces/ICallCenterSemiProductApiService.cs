/*
 * Declares one async call that creates or updates a semi-product and returns the
 * CallCenterSemiProductDto inside a Result.
 */
using TelviDor.CallCenterAPI.Contracts.Models;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace TelviDor.CallCenterAPI.Contracts.Interfaces
{
   public interface ICallCenterSemiProductApiService
    {
        Task<Result<CallCenterSemiProductDto>> CreateOrUpdateSemiProduct(CallCenterSemiProductDto product);
    }
}
