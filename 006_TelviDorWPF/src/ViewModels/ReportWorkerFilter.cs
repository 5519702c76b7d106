/*
 * Builds the query dictionary for worker reports by extending the base filter's keys with two
 * flags and an indexed list of category ids.
 */
using TelviDor.WPF.Models.Infrastructure;
using System.Collections.Generic;
using System.Linq;

namespace TelviDor.WPF.ViewModels
{
    public class ReportWorkerFilter : ReportFilterBase
    {
        public ReportWorkerFilter() { }

        public bool IncludeExcludedSP { get; set; }

        public bool TableWithoutService { get; set; }

        public IEnumerable<int> CatsId { get; set; }

        public override IDictionary<string, string> BuildQuery(
            DateTimeFilter dateTimeFilter = null,
            PaginationHelper paginationHelper = null)
        {
            var res = base.BuildQuery(dateTimeFilter, paginationHelper);

            Add(res, nameof(IncludeExcludedSP), IncludeExcludedSP);
            // The TableWithoutService flag goes out under a different key name than its property.
            Add(res, "ExcludeTableWithoutServicePercentage", TableWithoutService);

            // A null CatsId adds no category keys.
            if (CatsId != null)
            {
                var i = 0;
                // Duplicates are dropped, so ids 4, 4, 9 become c[0]=4 and c[1]=9.
                var items = CatsId.Distinct();

                foreach (var cat in items)
                {
                    res[$"c[{i}]"] = cat.ToString();
                    ++i;
                }
            }

            return res;
        }
    }
}
