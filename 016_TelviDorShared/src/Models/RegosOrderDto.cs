/*
 * Groups an order's payments and items with cashback, service percentage, delivery price and
 * discount percent, all as decimals, plus a delivery-included flag. Id is a string, not an int.
 */
using System.Collections.Generic;
using TelviDor.Domain.Entities;

namespace TelviDor.Shared.Models
{
    public class RegosOrderDto
    {
        public string Id { get; set; }
        public string RegosVCRId { get; set; }
        public List<OrderPayment> OrderPayments { get; set; }
        public List<OrderItem> OrderItems { get; set; }
        public decimal Cashback { get; set; }
        public decimal ServicePercentage { get; set; }
        public decimal DeliverPrice { get; set; }
        public decimal DiscountPercent { get; set; }
        public bool DeliveryPriceIncluded { get; set; }
    }
}
