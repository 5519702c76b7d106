/*
 * Declares one call that loads transaction categories as websocket records and takes no arguments.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelviDor.Shared.Websocket;

namespace TelviDor.Synchronization.Api.Contracts
{
    public interface ISynchronizationTransactionApiService
    {
        Task<IEnumerable<WebsocketTransactionCategory>> LoadTransactionCategories();
    }
}
