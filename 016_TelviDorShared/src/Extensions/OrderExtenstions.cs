/*
 * Maps an Order entity to an OrderDtoResponse, renaming its totals and copying each payment into a
 * PaymentOrderDto.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using System.Linq;

namespace TelviDor.Shared.Extensions
{
    public static class OrderExtenstions
    {
        /// <summary>
        /// The names differ between the two types: TotalDiscount goes to DiscountTotal, Total to
        /// PayedTotal, and ItemTotal to Total.
        /// </summary>
        public static OrderDtoResponse Map(this Order order)
        {
            // A null OnlineOrderId becomes 0. PaymentOrders is a lazy Select that throws if
            // OrderPayments is null and rebuilds its DTOs on every enumeration.
            return new OrderDtoResponse
            {
                
                Change = order.Change,
                Created = order.Created,
                DiscountTotal = order.TotalDiscount,

                OrderNumber = order.OrderNumber,
                PayedTotal = order.Total,
                ServicePercentage = order.ServicePercentage,
                Total = order.ItemTotal,
                OrderId = order.Id,
                CallCenterOrderId = order.OnlineOrderId ?? 0,
                ToTheDoor = order.ToTheDoor,
                DeliverPrice = order.DeliverPrice,
                PaymentOrders = order.OrderPayments.Select(x => new PaymentOrderDto
                {
                    Id = x.Id,
                    OrderId = x.OrderId,
                    PaymentAmount = x.PaymentAmount,
                    PaymentMethod = x.PaymentMethod
                }),

                Cashback=order.Cashback


            };
        }
    }
}
