/*
 * Holds orders sent to the call center, keyed by order id and article id, and runs a loop that is
 * started and stopped explicitly.
 */
using TelviDor.WebApi.Services.CallCenter;
using TelviDor.WebApi.Services.WebSocket;
using Microsoft.Extensions.Logging;
using System.Collections.Concurrent;

namespace TelviDor.WebApi.Services
{
    public interface ICallCenterSendedOrderStore
    {
        void StartLoop();
        void Stop();
        void AddSendedOrder(int orderId, int articulId);
        /// <summary>
        /// Removal takes only the article id.
        /// </summary>
        void RemoveOrder(int articulId);
    }
}
