/*
 * Product as a mobile client sees it, with decimal Count and Remainder alongside price and sale
 * flag.
 */
namespace TelviDor.Shared.DTO;

public class GetMobileProductDto
{
    public int Id { get; set; }
    public string Title { get; set; }
    public decimal Price { get; set; }
    public int ProductCategoryId { get; set; }
    public decimal Count { get; set; }
    public decimal Remainder { get; set; }
    public int Priority { get; set; }
    public bool InSale { get; set; }
    public string Image { get; set; }
}
