/*
 * One labelled order item: the item and order ids, the product name, the date, the label text and
 * an order data string.
 */
using System;

namespace TelviDor.Shared.Models
{
    public class ReportOrderItemLabelGetDto
    {
        public int OrderItemId { get; set; }
        public int OrderId { get; set; }
        public string Product { get; set; }
        public DateTime Date { get; set; }
        public string Label { get; set; }
        public string OrderData { get; set; }
    }
}
