/*
 * Carries one order line with count, price and total. Count is a double while the money fields are
 * decimal, and Total is stored, not computed from Price and Count.
 */
using System;

namespace TelviDor.Shared.Request
{
	public class OrderItemMobileRequest
    {
        public DateTime Created { get; set; }
        public int OrderItemId { get; set; }
        public int OrderId { get; set; }
        public double Count { get; set; }
        public decimal Price { get; set; }
        public decimal Total { get; set; }
        public int ProductId { get; set; }
        public int WorkerId { get; set; }
    }
}
