/*
 * Request for a delivery evaluation: client, delivery option and address objects, comments for
 * both ends, a payment type string and item lines.
 */
using System.Collections.Generic;

namespace TelviDor.Synchronization.Api.Contracts.Models.Yumio;

public class YumioEvalRequest
{
    /// <summary>
    /// Nested objects start as empty instances, so callers can set their fields without null
    /// checks; Items has no initializer and stays null until it is set.
    /// </summary>
    public YumioClientDto Client { get; set; } = new ();
    public YumioDeliveryOptionsDto DeliveryOption { get; set; } = new ();
    public YumioDeliveryAddressDto DeliveryAddress { get; set; } = new ();
    public string CommentToDestination { get; set; }
    public string CommentToOrigin { get; set; }
    public string PaymentType { get; set; }
    public IEnumerable<YumioOrderItemRequest> Items { get; set; }
}

public class YumioOrderItemRequest
{
    public int ProductId { get; set; }
    public string ProductName { get; set; }
    public decimal Price { get; set; }
    public decimal Qty { get; set; }
    /// <summary>
    /// Amount is carried as given; it is not computed from Price and Qty here.
    /// </summary>
    public decimal Amount { get; set; }
}

public sealed class YumioClientDto
{
    public string Phone { get; set; }
    public string Name { get; set; }
}

public sealed class YumioDeliveryOptionsDto
{
    public bool ProductPaid { get; set; }
}

public sealed class YumioDeliveryAddressDto
{
    /// <summary>
    /// Coordinates are double, unlike the decimal money fields.
    /// </summary>
    public double Longitude { get; set; }
    public double Latitude { get; set; }
    public string Address { get; set; }
    public string Entrance { get; set; }
    public string DoorPhone { get; set; }
    /// <summary>
    /// Floor is nullable, so an address can leave it out.
    /// </summary>
    public int? Floor { get; set; }
    public string Apartment { get; set; }
}
