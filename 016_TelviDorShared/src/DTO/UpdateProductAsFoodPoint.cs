/*
 * Carries the editable fields of one product: sale flag, priority, prices, category, codes,
 * weighing options and the printers it uses.
 */
using TelviDor.Domain.Entities;

namespace TelviDor.Shared.DTO;
public class UpdateProductAsFoodPoint
{
    public int Id { get; set; }
    public bool InSale { get; set; }
    public int Priority { get; set; }
    public decimal Price { get; set; }
    public decimal SelfPrice { get; set; }
    public int ProductCategoryId { get; set; }
    public string Title { get; set; }
    public bool UseInServicePercentage { get; set; }
    public string Icps { get; set; }
    public string BarCode { get; set; }
    public string PackageCode { get; set; }
    /// <summary>
    /// Stored as double, while Price and SelfPrice use decimal.
    /// </summary>
    public double Coefficient { get; set; }
    public bool IsCatchWeight { get; set; }
    public int BarCodePrinterId { get; set; }
    public PrintProductPropertyItem PrintProductPropertyItem { get; set; }
    /// <summary>
    /// A list of printer ids, next to the single BarCodePrinterId.
    /// </summary>
    public IEnumerable<int> PrintersIds { get; set; }
}
