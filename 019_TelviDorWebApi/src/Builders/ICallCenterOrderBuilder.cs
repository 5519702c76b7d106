/*
 * Contract for turning an order received from the call center into a domain Order, wrapped in a
 * Result.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.Responses;
using TelviDor.WebApi.Models;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Builders
{
    public interface ICallCenterOrderBuilder
    {
        Task<Result<Order>> BuildFromCallCenterOrder(OrderFromCallCenter orderFromCallCenter);
    }
}
