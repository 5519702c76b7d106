/*
 * Names an order by id and the status to set on it.
 */
using TelviDor.Domain.Entities;

namespace TelviDor.Shared.Models;

public class ChangeOrderStatusModel
{
    public int OrderId { get; set; }
    public OrderStatus OrderStatus { get; set; }
}
