/*
 * Pairs an order type with a count of orders. It has no route and does not implement IDto.
 */
using TelviDor.Domain.Entities;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class OrdersCount
    {
        public OrderType OrderType { get; set; }

        public int Count { get; set; }
    }
}
