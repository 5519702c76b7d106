/*
 * Carries only the id of an order from a food point that was closed.
 */
namespace TelviDor.Shared.Models;

public class OrderFromFoodPointClosed
{
    public int OrderId { get; set; }
}
