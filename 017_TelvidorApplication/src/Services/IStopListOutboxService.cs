/*
 * Contract for queueing product stop-list changes into an outbox asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;

namespace Telvidor.Application.Services
{
    public interface IStopListOutboxService
    {
        Task AddOutboxStopList(IEnumerable<ProductStopList> stopLists);
    }
}
