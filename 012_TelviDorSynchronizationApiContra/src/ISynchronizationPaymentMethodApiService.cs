/*
 * Declares one call that returns the payment methods as a list of websocket payment-method
 * records.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelviDor.Shared.Websocket;

namespace TelviDor.Synchronization.Api.Contracts
{
    public interface ISynchronizationPaymentMethodApiService
    {
        Task<List<WebsocketPaymentMethod>> GetPaymentMethods();
    }
}
