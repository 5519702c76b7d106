/*
 * Pairs a date-time filter with a list of ingredient report rows for printing. The list reference
 * is stored as given, not copied.
 */
using System.Collections.Generic;
using TelviDor.Shared.Models;
using TelviDor.WPF.Models.Infrastructure;

namespace TelviDor.WPF.PrinterView.Models
{
    public class ReportIngredeintPrint
    {
        public ReportIngredeintPrint(DateTimeFilter dateTimeFilter, List<ReportIngredient> items)
        {
            DateTimeFilter = dateTimeFilter;
            Items = items;
        }

        public DateTimeFilter DateTimeFilter { get; set; }
        public List<ReportIngredient> Items { get; set; }
    }
}
