/*
 * Narrows a date-ranged ingredient history report to one ingredient in one warehouse.
 */
namespace Telvidor.Application.Contract.Model
{
    public class ReportIngredientHistoryDetailQuery : ReportQuery
    {
        public int WarehouseId { get; set; }

        public int IngredientId { get; set; }
    }
}
