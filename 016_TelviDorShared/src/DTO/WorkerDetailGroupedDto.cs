/*
 * Report row for a product within a category, with average price, total and a decimal Count, plus
 * a ModifierHash kept alongside its modifier list.
 */
using TelviDor.Shared.Models;

namespace TelviDor.Shared.DTO;

public class WorkerDetailGroupedDto
{
    public decimal AveragePrice { get; set; }
    public decimal Total { get; set; }
    public decimal Count { get; set; }
    public int CategoryId { get; set; }
    public string CategoryTitle { get; set; }
    public int ProductId { get; set; }
    public string ProductTitle { get; set; }
    public int ModifierHash { get; set; }
    public IEnumerable<OrderItemModifierReportDto> Modifiers { get; set; }
}
