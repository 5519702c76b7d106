/*
 * Pairs an order id with its guest count.
 */
namespace TelviDor.Shared.Models;

public class GuestCountModel
{
    public int OrderId { get; set; }
    public int GuestCount { get; set; }
}
