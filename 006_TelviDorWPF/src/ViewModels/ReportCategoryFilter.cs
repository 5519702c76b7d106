/*
 * Turns the category report filter into query parameters: it takes the base query, adds the two
 * flags, then appends each distinct selected category id under its own indexed key.
 */
using TelviDor.WPF.Models.Infrastructure;
using System.Collections.Generic;
using System.Linq;

namespace TelviDor.WPF.ViewModels
{
    public class ReportCategoryFilter : ReportFilterBase
    {
        public bool IgnoreDate { get; set; }
        public IEnumerable<int>? CatsId { get; set; }
        public bool IncludeNotClosedOrders { get; set; }

        public override IDictionary<string, string> BuildQuery(DateTimeFilter? dateTimeFilter = null, PaginationHelper paginationHelper = null)
        {
            var result = base.BuildQuery(dateTimeFilter, paginationHelper);
            Add(result, nameof(IgnoreDate), IgnoreDate);
            Add(result, nameof(IncludeNotClosedOrders), IncludeNotClosedOrders);
            // A null list adds no c keys at all.
            if (CatsId is not null)
            {
                var i = 0;
                // Distinct keeps the indexes dense: ids 5, 7, 5 give c[0]=5 and c[1]=7.
                foreach (var item in CatsId.Distinct())
                {
                    result[$"c[{i}]"] = item.ToString();
                    i++;
                }
            }

            return result;
        }
    }
}
