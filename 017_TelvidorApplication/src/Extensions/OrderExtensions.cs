/*
 * Computes order totals and decides whether an order belongs to a worker. Both CalculateTotals
 * overloads follow the same steps: split item sums by whether service percentage applies, add the
 * service percentage (possibly also on the service item cost), choose the discount, add delivery,
 * subtract the discounts, then add the service item cost. The Order overload reads the service
 * item's state to decide whether its cost earns service percentage, while the DTO overload takes
 * that choice as a flag. CalculateTotalIfServiceItemExist strips the service item cost and its
 * percentage share back out of a computed total.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared;
using TelviDor.Shared.DTO;

namespace Telvidor.Application.Extensions
{
    public static class OrderExtensions
    {
        public static TotalDto CalculateTotals(this Order order)
        {
            decimal itemsSumWithServicePercentage = 0;
            decimal itemsSumWithoutServicePercentage = 0;
            foreach (var item in order.OrderItems)
            {
                var itemSum = item.Price * item.Count;
                // Only dine-in items flagged UseInServicePercentage are charged service; take-away
                // items always go to the other sum.
                if (item.UseInServicePercentage && !item.IsTakeAway)
                    itemsSumWithServicePercentage += itemSum;
                else
                    itemsSumWithoutServicePercentage += itemSum;
            }

            // Example: 1000 with service, 200 without and 10% service give 100 here and a total of
            // 1300 before discounts.
            var servicePercent = itemsSumWithServicePercentage * order.ServicePercentage / 100;

            //В процент обслуживания входит стоймость стола 
            if (order.ServiceItem is not null && !order.ServiceItem.IsCanceled &&
                order.ServiceItem.UseServicePercentage)
            {
                servicePercent += order.ServiceItemCost * order.ServicePercentage / 100;
            }

            var deliveryPrice = order.DeliverPrice;
            var totalWithoutServicePercent = itemsSumWithServicePercentage + itemsSumWithoutServicePercentage;
            var total = totalWithoutServicePercent + servicePercent;
            var discount = order.DiscountAmount;
            // A nonzero percent replaces DiscountAmount and is taken from items plus service
            // percentage only, e.g. 10% of 1300 is 130.
            if (order.DiscountPercent != decimal.Zero)
            {
                discount = total * order.DiscountPercent / 100;
            }

            // Delivery is added after the discount is computed, so it is never discounted.
            if (order.DeliveryPriceIncluded)
            {
                total += deliveryPrice;
            }

            total -= discount;
            total -= order.LoyaltyDiscount;
            // The service item cost is added after all discounts, so it is not discounted itself;
            // Total and MustPayedTotal get the same value.
            total += order.ServiceItemCost;
            return new TotalDto
            {
                MustPayedTotal = total,
                Total = total,
                ItemTotal = totalWithoutServicePercent,
                TotalDiscount = discount,
                ServiceCost = order.ServiceItemCost
            };
        }

        public static TotalDto CalculateTotals(this IOrderCreateDto order, bool useServiceItemInServicePercent)
        {
            decimal itemsSumWithServicePercentage = 0;
            decimal itemsSumWithoutServicePercentage = 0;
            foreach (var item in order.OrderItems)
            {
                var itemSum = item.Price * item.Count;
                if (item.UseInServicePercentage && !item.IsTakeAway)
                    itemsSumWithServicePercentage += itemSum;
                else
                    itemsSumWithoutServicePercentage += itemSum;
            }

            var servicePercent = itemsSumWithServicePercentage * order.ServicePercentage / 100;

            //В процент обслуживания входит стоймость стола 
            if (useServiceItemInServicePercent)
            {
                servicePercent += order.ServiceItemCost * order.ServicePercentage / 100;
            }

            var deliveryPrice = order.DeliverPrice;
            var totalWithoutServicePercent = itemsSumWithServicePercentage + itemsSumWithoutServicePercentage;
            var total = totalWithoutServicePercent + servicePercent;
            var discount = order.DiscountAmount;
            if (order.DiscountPercent != decimal.Zero)
            {
                discount = total * order.DiscountPercent / 100;
            }

            if (order.DeliveryPriceIncluded)
            {
                total += deliveryPrice;
            }

            total -= discount;
            total -= order.LoyaltyDiscount;
            total += order.ServiceItemCost;
            return new TotalDto
            {
                MustPayedTotal = total,
                Total = total,
                ItemTotal = totalWithoutServicePercent,
                TotalDiscount = discount,
                ServiceCost = order.ServiceItemCost
            };
        }

        /// <summary>
        /// Заказчик заказа
        /// Для доставки и самовывоза - работник создавший заказ
        /// Для заказа в зале - официант обслуживающий стол
        /// </summary>
        public static bool MyOrder(Order order, int requestWorkerId)
        {
            // Dine-in orders belong to their waiter; delivery, take-away and any other type belong
            // to the worker who created the order.
            switch (order.OrderType)
            {
                case OrderType.Order:
                    return order.WaiterId == requestWorkerId;
                case OrderType.Delivery:
                case OrderType.TakeAway:
                default:
                    return order.WorkerCreateId == requestWorkerId;
            }
        }

        public static decimal CalculateTotalIfServiceItemExist(this decimal calculatedTotal, decimal servicePercent,
            decimal serviceCost, bool useServiceItemInServicePercent)
        {
            // Example: total 1500, cost 200 and 10% with the flag set give 1500 − (200 + 20) =
            // 1280; with the flag clear, 1300.
            var servicePercentFromCost =
                useServiceItemInServicePercent ? serviceCost * servicePercent / 100 : decimal.Zero;
            return calculatedTotal - (serviceCost + servicePercentFromCost);
        }
    }
}
