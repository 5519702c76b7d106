/*
 * Paged, date-ranged grouped service item report query with no filters of its own.
 */
namespace Telvidor.Application.Contract.Model
{
    public class ReportServiceItemGroupedQuery : ReportPaginationQuery
    {

    }
}
