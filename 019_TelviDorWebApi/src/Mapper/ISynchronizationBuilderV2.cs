/*
 * Contract for asynchronously mapping domain orders to V2 synchronization OrderDto objects; the
 * open-orders builder calls it.
 */
using TelviDor.Domain.Entities;
using TelviDor.Synchronization.Api.Contracts.Models.V2;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Mapper
{
    public interface ISynchronizationBuilderV2
    {
        Task<IEnumerable<OrderDto>> MapOrders(IEnumerable<Order> orders);
    }
}
