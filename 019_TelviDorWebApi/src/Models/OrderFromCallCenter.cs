using System;
using System.Collections.Generic;
using TelviDor.Domain.Entities;
using TelviDor.Synchronization.Api.Contracts.Models;

namespace TelviDor.WebApi.Models;
/// <summary>
/// Call-centre order with its items, payments and optional QuavonoOrderFromCallCenter data. Money
/// fields are decimal so totals and discounts don't gain binary rounding.
/// </summary>
public class OrderFromCallCenter
{
    public int Id { get; set; }

    public string IdempotencyId { get; set; }

    public decimal Total { get; set; }
    public decimal TotalDiscount { get; set; }
    public decimal PayedTotal { get; set; }
    public int? WorkerCreatedId { get; set; }
    public string PhoneNumber { get; set; }
    public string CustomerAddress { get; set; }
    public string CustomerName { get; set; }
    public decimal DiscountPercent { get; set; }
    public decimal DiscountAmount { get; set; }
    public string CommentToCheque { get; set; }
    public string CommentToKitchen { get; set; }
    public bool SendTax { get; set; }
    public decimal DeliverPrice { get; set; }
    public bool ToTheDoor { get; set; }
    public int Version { get; set; }
    public OrderType OrderType { get; set; }

    public QuavonoOrderFromCallCenter QuavonoOrderFromCallCenter { get; set; }
    public IEnumerable<CallCenterOrderItem> OrderItems { get; set; }
    public IEnumerable<CallCenterOrderPayment> OrderPayments { get; set; }
}

/// <summary>
/// Links the order to EvnovikOrderId and QuavonoOrderId, together with the checkout URL and
/// transaction details.
/// </summary>
public class QuavonoOrderFromCallCenter
{
    public string EvnovikOrderId { get; set; }
    public string QuavonoOrderId { get; set; }
    public string CheckoutUrl { get; set; }
    public string Transaction { get; set; }
    public DateTime TransactionTime { get; set; }
}
