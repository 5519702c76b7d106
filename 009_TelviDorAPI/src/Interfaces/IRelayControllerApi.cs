/*
 * Declares one asynchronous call that reads the relay controller status as a DTO.
 */
using TelviDor.Shared.DTO;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IRelayControllerApi
    {
     Task<RelayConrollerStatusDto>  GetRelayConrollerStatus();
    }
}
