/*
 * Declares the item API service for Deliver entities, with no members of its own.
 */
using TelviDor.Domain.Entities;

namespace TelviDor.API.Interfaces
{
    public interface IDeliverApiService : IItemApiService<Deliver>
    {
    }
}
