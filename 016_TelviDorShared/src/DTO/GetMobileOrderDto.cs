/*
 * Mobile order view whose items fall into three groups: OrderItems, per-guest lists ordered by
 * Rank, and TakeAwayItems. All three use the same item DTO.
 */
using System;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO;

public class GetMobileOrderDto
{
    public int Id { get; set; }
    public decimal ItemTotal { get; set; }
    public decimal Total { get; set; }
    public decimal ServicePercentage { get; set; }
    /// <summary>
    /// Nullable, so an order can have no creating worker or table recorded.
    /// </summary>
    public int? WorkerCreatedId { get; set; }
    public DateTime Created { get; set; }
    public int? TableModelId { get; set; }
    public string OrderNumber { get; set; }
    public IEnumerable<GetMobileOrderItemDto> OrderItems { get; set; }
    public IEnumerable<GetMobileGuestItem> Guests { get; set; }
    public IEnumerable<GetMobileOrderItemDto> TakeAwayItems { get; set; }
}

public class GetMobileGuestItem
{
    public int Rank { get; set; }
    public IEnumerable<GetMobileOrderItemDto> OrderItems { get; set; }
}
