/*
 * Grouped service report rows with an overall Total; it has no page fields of its own.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.Models
{
    public class ServiceItemGroupedPagination
    {
        public IEnumerable<ReportServiceItemGroupedDto> Items { get; set; }
        public decimal Total { get; set; }
    }
}
