/*
 * Holds a total and guest count, with no order id of its own.
 */
namespace TelviDor.Shared.Models;

public class OrderTableChangedModel
{
    public decimal Total { get; set; }
    public int GuestCount { get; set; }
}
