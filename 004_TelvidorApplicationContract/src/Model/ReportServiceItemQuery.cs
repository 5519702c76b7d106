/*
 * Paged, date-ranged service item report query narrowed to one ServiceId.
 */
namespace Telvidor.Application.Contract.Model
{
    public class ReportServiceItemQuery : ReportPaginationQuery
    {
        public int ServiceId { get; set; }
    }
}
