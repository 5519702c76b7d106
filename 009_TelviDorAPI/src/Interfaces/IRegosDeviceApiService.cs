/*
 * Declares fetching a RegosDevice by token and IP address, and saving one as a create-or-update.
 */
using TelviDor.Domain.Entities;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IRegosDeviceApiService
    {
        Task<RegosDevice> GetRegosDevice(string token, string ipAddress);
        Task<bool> CreateOrUpdateRegosDevice(RegosDevice regosDevice);
    }
}
