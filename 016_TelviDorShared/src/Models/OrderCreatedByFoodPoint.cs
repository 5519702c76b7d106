/*
 * Links an order id and articul id to the food point and its own order number, with customer
 * address and phone.
 */
namespace TelviDor.Shared.Models;

public class OrderCreatedByFoodPoint
{
    public string CustomerAddress { get; set; }
    public string CustomerPhoneNumber { get; set; }

    public int OrderArticulId { get; set; }
    public int OrderId { get; set; }
    public string FoodPointOrderNumber { get; set; }
    public int FoodPointId { get; set; }
}
