/*
 * Pairs an order count with an OrderType, for example 5 orders of one type.
 */
using TelviDor.Domain.Entities;

namespace TelviDor.Shared.DTO
{
    public class OrdersCountOrderType
    {
        public OrdersCountOrderType(int count, OrderType orderType)
        {
            Count = count;
            OrderType = orderType;
        }

        public int Count { get; set; }

        public OrderType OrderType { get; set; }
    }
}
