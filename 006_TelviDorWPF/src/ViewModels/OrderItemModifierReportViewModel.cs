/*
 * Plain data for one modifier line of an order item report; the row mapper copies the parent
 * item's removed, take-away and service-percentage flags onto it.
 */
namespace TelviDor.WPF.ViewModels
{
    public class OrderItemModifierReportViewModel
    {
        public int ModifierId { get;  set; }
        public string Title { get;  set; }
        public decimal Amount { get;  set; }
        public decimal Price { get;  set; }
        public decimal Total { get;  set; }
        public bool IsRemoved { get; set; }
        public bool IsTakeAway { get; set; }
        public bool UsedInServicePercentage { get; set; }
    }
}
