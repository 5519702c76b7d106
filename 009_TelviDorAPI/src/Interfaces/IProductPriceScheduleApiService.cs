/*
 * Declares the item API service for ProductPriceSchedule entities, with no members of its own.
 */
using TelviDor.Domain.Entities;

namespace TelviDor.API.Interfaces
{
    public interface IProductPriceScheduleApiService : IItemApiService<ProductPriceSchedule>
    {
    }
}
