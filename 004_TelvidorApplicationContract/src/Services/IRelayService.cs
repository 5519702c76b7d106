/*
 * Declares turning a relay channel on or off by id, and a ping that returns a bool.
 */
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IRelayService
    {
        Task TurnOnAsync(int channelId);
        Task TurnOffAsync(int channelId);
        Task<bool> PingAsync();
    }
}
