/*
 * Adds delivery address, phone, articul id, status, readiness and order type to the base order
 * fields.
 */
using TelviDor.Domain.Entities;

namespace TelviDor.Shared.DTO;
    
public class MultiOrderDTO : OrderBaseDTO
{
    public string Address { get; set; }
    public string PhoneNumber { get; set; }
    public int ArticulId { get; set; }
    public OrderStatus OrderStatus { get; set; }
    public bool IsReady { get; set; }
    public OrderType OrderType { get; set; }
}
