/*
 * Nested parts of a synchronized order: customer contact, payments, an external payment link,
 * delivery details and extra timing data. Every member is a plain settable property.
 */
using System;
using TelviDor.Domain.Enumerations;

namespace Telvidor.Application.Contract.Models;

public class SynchronizationCustomerInfo
{
    public string PhoneNumber
    {
        get;
        set;
    }

    public string Name
    {
        get;
        set;
    }
}

public class SynchronizationOrderPaymentDto
{
    public bool IsFiscalizedExternally { get; set; }

    /// <summary>
    /// Идентифицирует способ оплаты
    /// </summary>
    public string GuidId { get; set; }
    public decimal Amount { get; set; }
}

/// <summary>
/// Links an internal order to an external payment. It holds two external order ids as strings, a
/// checkout URL, a transaction string and the int id of the synchronization order.
/// </summary>
public class OrderQuavonoDto
{
    public string EvnovikOrderId { get; set; }

    public string QuavonoOrderId { get; set; }

    public string CheckoutUrl { get; set; }

    public string Transaction { get; set; }

    public int SynchronizationOrderId { get; set; }
}

/// <summary>
/// Every address part is a string, including Latitude and Longitude, so no numeric format is
/// enforced.
/// </summary>
public class SynchronizationDeliveryInfo
{
    public bool IncludeDeliveryPrice
    {
        get;
        set;
    }

    public decimal DeliveryPrice
    {
        get;
        set;
    }

    public string Address
    {
        get;
        set;
    }

    public string AddressComment
    {
        get;
        set;
    }

    public string FloorNumber
    {
        get;
        set;
    }

    public string FlatNumber
    {
        get;
        set;
    }

    public string Entrance
    {
        get;
        set;
    }

    public string Latitude
    {
        get;
        set;
    }

    public string Longitude
    {
        get;
        set;
    }
}

/// <summary>
/// Mirrors the detail DTO's discriminator, pickup code and three optional dates, without its
/// Platform field.
/// </summary>
public class SynchronizationExtraInfo
{
    public YandexDiscriminator Discriminator {
        get;
        set;
    }

    public string PickupCode {
        get;
        set;
    }

    public DateTime? DeliveryDate {
        get;
        set;
    }

    public DateTime? ClientArrivementDate {
        get;
        set;
    }

    public DateTime? CourierArrivementDate {
        get;
        set;
    }
}
