/*
 * Turns a domain Provider into a call-center provider DTO and sends it to the call-center API
 * client, passing that client's result straight back. If the call throws, the exception is caught
 * and a new default Result is returned in its place.
 */
using TelviDor.CallCenterAPI.Contracts.Interfaces;
using TelviDor.CallCenterAPI.Contracts.Models;
using TelviDor.Domain.Entities;
using TelviDor.Shared.Responses;
using System;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.CallCenter
{
    public class RemoteProviderService : IRemoteProviderService
    {
        private readonly ICallCenterProviderApiService _callCenterProviderApiService;

        public RemoteProviderService(ICallCenterProviderApiService callCenterProviderApiService)
        {
            _callCenterProviderApiService = callCenterProviderApiService;
        }

        public async Task<Result<CallCenterProviderDto>> CreateOrUpdateProvider(Provider provider)
        {
            // The DTO's Id is filled from the provider's ArticulId.
            CallCenterProviderDto dto = new CallCenterProviderDto
            {
                Balance = provider.Balance,
                CreatedAt = provider.CreatedAt,
                Id = provider.ArticulId,
                IsDeleted = provider.IsDeleted,
                Name = provider.Name,
                OrganizationName = provider.OrganizationName,
                PhoneNumber = provider.PhoneNumber
            };

            try
            {
                var result = await _callCenterProviderApiService.CreateOrUpdateProvider(dto);

                return result;
            }
            catch (Exception)
            {
                return new Result<CallCenterProviderDto>();
            }
        }
    }
}
