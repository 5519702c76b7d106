/*
 * Print summaries: a category with title, total and products, and a product line with count, price
 * and total, each total also kept as a string.
 */
namespace TelviDor.Shared.Models;

public class CategoryMin
{
    /// <summary>
    /// Starts Products as an empty list so it can be enumerated before assignment.
    /// </summary>
    public CategoryMin()
    {
        Products = new List<ProductMin>();
    }
    public string Title { get; set; }
    public decimal Total { get; set; }
    public string TotalStr { get; set; }
    public IEnumerable<ProductMin> Products { get; set; }
}

public class ProductMin
{
    public string Title { get; set; }
    public decimal Count { get; set; }
    public decimal Total { get; set; }
    public decimal Price { get; set; }
    public string TotalDecimal { get; set; }
    public bool IsTotal { get; set; } = false;

}
