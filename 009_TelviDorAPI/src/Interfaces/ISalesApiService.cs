/*
 * Declares the item API service for Order entities, with no members of its own.
 */
using TelviDor.Domain.Entities;

namespace TelviDor.API.Interfaces
{
    public interface ISalesApiService : IItemApiService<Order>
    {
    }
}
