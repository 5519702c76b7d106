/*
 * Flat view of an order received from an external source, combining customer contact, totals,
 * internal order type and status with external payment state. Yandex-specific fields sit in a
 * nested detail object.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using System;

namespace TelviDor.Shared.DTO;

public class ExternalOrderDto
{
    public int Id { get; set; }
    public string CustomerPhoneNumber { get; set; }
    public string CustomerAddress { get; set; }
    public string OrderNumber { get; set; }
    public string ExternalOrderId { get; set; }
    public decimal Total { get; set; }
    /// <summary>
    /// Kept separate from Total, and nothing here says whether Total includes it.
    /// </summary>
    public decimal DeliveryPrice { get; set; }
    public OrderType OrderType { get; set; }
    public OrderStatus Status { get; set; }
    public DateTime CreatedAt { get; set; }
    public string ExternalName { get; set; }
    public ExternalOrderType ExternalOrderType { get; set; }
    public ExternalPaymentStatus PaymentStatus { get; set; }
    public ExternalYandexDetailDto YandexDetail { get; set; }
    /// <summary>
    /// A flag of its own, set apart from Status.
    /// </summary>
    public bool IsClosed { get; set; }
}
