/*
 * Filters for a paged debt report. Unlike most report queries here, it does not derive from
 * ReportQuery, so it has no From/To range and declares its own CurrentPage, PageSize and
 * SkipPagination.
 */
using TelviDor.Shared.Enumerations;

namespace Telvidor.Application.Contract.Model
{
    public class ReportDebtQuery
    {
        public int CurrentPage { get; set; }

        public int PageSize { get; set; }

        public bool SkipPagination { get; set; }

        public string Name { get; set; }

        public string Phone { get; set; }

        public bool EntirePeriod { get; set; }
        
        public bool OnlyDebt {get;set;}
        
        public DueFilterType DueFilter { get; set; }
    }
}
