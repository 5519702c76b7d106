/*
 * Declares reading all OrderTypePercent entities and updating one, with the update reporting
 * success as a bool.
 */
using TelviDor.Domain.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IOrderTypePercentApiService
    {
        Task<IEnumerable<OrderTypePercent>> GetList();

        Task<bool> Update(OrderTypePercent orderTypePercent);
    }
}
