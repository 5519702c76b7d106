/*
 * Adds page number, page size and a skip-paging switch to the ReportQuery date range.
 */
namespace Telvidor.Application.Contract.Model
{
    public class ReportPaginationQuery : ReportQuery
    {
        public int CurrentPage { get; set; }

        public int PageSize { get; set; }

        public bool SkipPagination { get; set; }
    }
}
