/*
 * Plain data holder for a totals calculation: title, calculation style, total, discount as percent
 * and as amount, hall percent, the order item view models, and which text box is selected. It has
 * no logic or notifications, so setting one value changes no other.
 */
using TelviDor.WPF.Models.Enumerations;
using TelviDor.WPF.Models.ViewModels;
using System.Collections.Generic;

namespace TelviDor.WPF.Models.Infrastructure
{
    public class TotalModel
    {
        public string Title { get; set; }
        public CalcStyleType CalcStyleType { get; set; }
        public decimal Total { get; set; }
        public decimal DiscountPercent { get; set; }
        public decimal DiscountAmount { get; set; }
        public decimal HallPercent { get; set; }
        public IEnumerable<OrderItemViewModel> Items { get; set; }
        public SelectedTextBoxType SelectedTextBoxType { get; set; }
    }
}
