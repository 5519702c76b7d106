/*
 * One stock row: a product with its category and count at a given food point; Count is a double.
 */
namespace TelviDor.Shared.Models;

public class FoodPointWarehouseItem
{
    public int ProductId { get; set; }
    public string ProductTitle { get; set; }
    public string CategoryTitle { get; set; }
    public int CategoryId { get; set; }
    public double Count { get; set; }

    public int FoodPointId { get; set; }
    public string FoodPointTitle { get; set; }
}
