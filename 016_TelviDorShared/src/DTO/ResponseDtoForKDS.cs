/*
 * Kitchen display (KDS) exchange shapes: outbox messages with a sequence, settings, combo
 * contents, item-state updates, removal confirmations and server time. Settings come in read and
 * update forms of the same shape. Item-level requests send order-item ids with label arrays.
 */
using TelviDor.Domain.Entities;
using System;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO;

public class KDSComboProductDto
{
    public int ComboProductId { get; set; }

    public IEnumerable<KDSCountableProductDto> InnerProducts { get; set; }
}

public class KDSCountableProductDto
{
    public int Id { get; set; }
    public string Title { get; set; }
    public decimal Count { get; set; }
}

public class KDSOutboxMessageDto
{
    public long Id { get; set; }
    public int OrderId { get; set; }
    public KDSMessageType MessageType { get; set; }
    public string Payload { get; set; }
    /// <summary>
    /// Separate from Id. It gives a message's place in the sequence, and CreatedAt records when it
    /// was made.
    /// </summary>
    public long SequenceNumber { get; set; }
    public DateTime CreatedAt { get; set; }
}

/// <summary>
/// The same four fields as UpdateKDSSettingsDto, so a change to one type needs the same change to
/// the other.
/// </summary>
public class KDSSettingsDto
{
    public int[] ProductIds { get; set; }
    public int[] ComboProductIds { get; set; }
    public IEnumerable<KDSComboProductDto> ComboProducts { get; set; }
    public int[] PrintProductIds { get; set; }
}

public class RemovedItemConfirmDto
{
    public IEnumerable<KDSOrderItemLabelDto> OrderItems { get; set; }
}

public class ServerTimeDto
{
    public DateTime ServerTime { get; set; }
}

public class UpdateKDSSettingsDto
{
    public int[] ProductIds { get; set; }
    public int[] ComboProductIds { get; set; }
    public IEnumerable<KDSComboProductDto> ComboProducts { get; set; }
    public int[] PrintProductIds { get; set; }
}

public class UpdateOrderItemStateDto
{
    public IEnumerable<KDSOrderItemLabelDto> OrderItems { get; set; }
    /// <summary>
    /// Fully qualified to the Common namespace of domain entities. It sets one state for every
    /// listed item.
    /// </summary>
    public TelviDor.Domain.Entities.Common.OrderItemState State { get; set; }
}

public class KDSOrderItemLabelDto
{
    public int Id { get; set; }
    /// <summary>
    /// Labels travel with each item id, so one request can cover several items with different
    /// labels.
    /// </summary>
    public string[] Labels { get; set; }
}
