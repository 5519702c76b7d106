/*
 * Request body for placing an order: the order entity with customer data, payments, removed items
 * and a kitchen comment.
 */
using TelviDor.Domain.Entities;

namespace TelviDor.Shared.DTO;
public class OrderDTO
{
    public string IdempotencyId { get; set; }
    /// <summary>
    /// Defaults to false, so the order is not completed at once unless the caller asks.
    /// </summary>
    public bool InstantlyCompleteOrder { get; set; } = false;
    public bool SendTax { get; set; }
    public string CommentToKitchen { get; set; }
    public int? PreOrderId { get; set; }
    public CustomerOrderDto CustomerOrderDto { get; set; }
    public Order Order { get; set; }
    public IEnumerable<RemovedOrderItemDto> RemovedOrderItems { get; set; }
    public IEnumerable<PaymentOrderDto> PaymentOrderDtos { get; set; }
}
