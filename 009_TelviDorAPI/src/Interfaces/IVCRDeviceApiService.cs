/*
 * Declares async VCR device operations: lookup by token and IP address, create-or-update returning
 * bool, and a status check by id.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IVCRDeviceApiService
    {
        Task<VCRDevice> GetVCRDevice(string token, string ipAddress);
        Task<bool> CreateOrUpdateVCRDevice(VCRDevice regosDevice);
        Task<Result> CheckStatus(int id);
    }
}
