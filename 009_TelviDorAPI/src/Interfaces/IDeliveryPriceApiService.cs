/*
 * Adds GetAll to the item contract for DeliveryPrice. GetAll returns the full list as a List with
 * no paging parameters.
 */
using TelviDor.Domain.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IDeliveryPriceApiService : IItemApiService<DeliveryPrice>
    {
        /// <summary>
        /// Get all delivery prices
        /// </summary>
        Task<List<DeliveryPrice>> GetAll();
    }
}
