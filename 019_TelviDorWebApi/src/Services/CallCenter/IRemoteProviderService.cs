/*
 * Creates or updates a provider remotely and wraps the returned DTO in a Result.
 */
using TelviDor.CallCenterAPI.Contracts.Models;
using TelviDor.Domain.Entities;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.CallCenter
{
    public interface IRemoteProviderService
    {
        Task<Result<CallCenterProviderDto>> CreateOrUpdateProvider(Provider provider);
    }
}
