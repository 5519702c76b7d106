/*
 * Declares reads of OrderNumberProvider entities, all of them or one looked up by OrderType, and
 * an update that reports success as a bool.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;

namespace TelviDor.API.Interfaces
{
  public  interface IOrderNumberApiService
    {
        Task<List<OrderNumberProvider>> GetOrderNumbers();
        Task<OrderNumberProvider> GetOrderNumber(OrderType orderType);
        Task<bool> UpdateOrderNumber(OrderNumberProvider orderNumberProvider);

    }
}
