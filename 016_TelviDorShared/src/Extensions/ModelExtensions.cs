/*
 * Computes order totals. Each line adds (price + modifiers) × count, and only lines that use
 * service percentage and are not take-away bear the service charge. A non-zero discount percentage
 * replaces the fixed amount. It is taken before delivery and the service item cost are added, so
 * those two are never discounted. No result is clamped at zero.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using System.Collections.Generic;

namespace TelviDor.Shared.Extensions
{
    public static class ModelExtensions
    {
        public static TotalDto Recalculate(
            IEnumerable< IAmOrderItemEx > orderItems,
            decimal prePaymentTotal,
            decimal servicePercentage,
            decimal deliverPrice,
            decimal discountAmount,
            decimal discountPercent,
            decimal loyaltyDiscount,
            decimal serviceItemTotal,
            bool serviceItemUseInServicePercentage,
            bool includeDeliveryPrice)
        {
            var guestDeliveryPrice = deliverPrice;
            var guestDiscountAmount = discountAmount;

            decimal totalWithService = 0;
            decimal totalWithoutService = 0;

            foreach (var item in orderItems)
            {
                var lineTotal = (item.Price + item.ModifiersTotal) * item.Count;

                if (item.UseInServicePercentage && !item.IsTakeAway)
                {
                    totalWithService += lineTotal;
                }
                else
                {
                    totalWithoutService += lineTotal;
                }
            }

            var itemTotal = totalWithService + totalWithoutService;
            var serviceTotal = totalWithService * servicePercentage / 100;
            if (serviceItemUseInServicePercentage)
            {
                // The service item cost is added to the total regardless; this flag only decides
                // whether it also draws the service charge.
                serviceTotal += serviceItemTotal * servicePercentage / 100;
            }
            var total = itemTotal + serviceTotal;

            if (discountPercent != 0)
            {
                guestDiscountAmount = total * discountPercent / 100;
            }

            if (includeDeliveryPrice)
            {
                total += guestDeliveryPrice;
            }
            
            total += serviceItemTotal;
            total -= guestDiscountAmount;
            total -= loyaltyDiscount;

            // Example: a 24 service line and a 5 take-away line, 10% service, service item 20 with
            // the flag set, delivery 5 included, fixed discount 3, loyalty 1 and prepayment 10
            // give itemTotal 29 and serviceTotal 2.4 + 2 = 4.4. The total is then 33.4 + 5 + 20 −
            // 3 − 1 = 54.4, and MustPayedTotal is 44.4.
            return new TotalDto
            {
                Total = total,
                ItemTotal = itemTotal,
                TotalDiscount = guestDiscountAmount,
                ServiceTotal = serviceTotal,
                MustPayedTotal = total - prePaymentTotal,
                ServiceCost = serviceItemTotal
            };
        }
    }
}
