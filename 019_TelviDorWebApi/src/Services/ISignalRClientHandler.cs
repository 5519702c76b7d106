/*
 * Contract for tracking SignalR clients by IP address in a shared concurrent dictionary. It adds
 * clients and handles their disconnection, processes messages sent from mobile, clears every
 * client at once, and builds the root model for a connecting TV device.
 */
using TelviDor.Shared.Models;
using TelviDor.WebApi.Models;
using TelviDor.WebApi.Models.Request;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using TelviDor.Shared.DTO;

namespace TelviDor.WebApi.Services
{
    public interface ISignalRClientHandler
    {
        ConcurrentDictionary<string, ConnectionData> ConnectionClients { get; }

        int ClientDisconnected(string ipAddress);

        void AddClient(string ipAddress, string connectionId, TableMessage tableMessage);

        Task ClientSendedMessageFromMobile(string ipAddress, string connectionId, TableMessage tableMessage);

        void AllClientsDisconnected();

        Task<RootModelForTvRequest> TvDeviceConnected(string ipAddress);

        /// <summary>
        /// The V2 TV connection also takes the device's display order setting.
        /// </summary>
        Task<RootModelForTvRequest> TvDeviceConnectedV2(DisplayOrderSetting displayOrderSetting, string ipAddress);
    }
}
