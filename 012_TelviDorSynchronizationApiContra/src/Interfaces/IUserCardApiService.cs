/*
 * Declares one async call that sends a UserCardSync and returns a bool.
 */
using TelviDor.Synchronization.Api.Contracts.Models;
using System.Threading.Tasks;

namespace TelviDor.Synchronization.Api.Contracts.Interfaces
{
    public interface IUserCardApiService
    {
        Task<bool> MakeUserCardRequest(UserCardSync userCardSync);
    }
}
