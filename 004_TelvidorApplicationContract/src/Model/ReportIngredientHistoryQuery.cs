/*
 * Paged, date-ranged ingredient history filter with warehouse, category and free-text search.
 */
namespace Telvidor.Application.Contract.Model
{
    public class ReportIngredientHistoryQuery : ReportPaginationQuery
    {
        public int WarehouseId { get; set; }

        public int CategoryId { get; set; }

        public string Search { get; set; }
    }
}
