/*
 * Declares a server activation key read, an activation DTO read and an activation check, along
 * with starting sync, restarting the websocket and changing the synchronization type. StartSync
 * returns a plain Task, so only its completion or an exception reports the outcome.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IMagicApiService
    {
        Task<string> GetServerActivationKey();

        Task<ServerActivationDto> GetServerActivationDto();

        Task<Result<ServerActivationDtoEx>> CheckServerActivationKey();

        Task StartSync();

        Task<bool> RestartWebsocket();

        Task<Result> ChangeSynchronizationType(ChangeSyncTypeDto changeSyncTypeDto);
    }
}
