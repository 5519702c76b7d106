/*
 * Applies one create, update or delete message received from the call center.
 */
using TelviDor.Shared.Models;
using TelviDor.WebApi.Services.CallCenter;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using Websocket.Client;

namespace TelviDor.WebApi.Services.WebSocket.Handlers
{
    public interface IWebsocketCRUDMessageHandler
    {
        Task CRUD(RootFromCallCenterModel root);
    }
}
