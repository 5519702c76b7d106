/*
 * Settable details of an external delivery order: pickup code, discriminator, platform name and
 * three optional timestamps.
 */
using System;
using TelviDor.Domain.Enumerations;

namespace Telvidor.Application.Contract.Models;

public class YandexDetailDto
{
    public string PickupCode
    {
        get; 
        set;
    }

    public YandexDiscriminator Discriminator {
        get;
        set;
    }

    public string Platform  {
        get; 
        set;
    }

    /// <summary>
    /// Each date is nullable and may be absent independently of the others.
    /// </summary>
    public DateTime? CourierArrivementDate
    {
        get; 
        set;
    }

    public DateTime? DeliveryDate
    {
        get;
        set;
    }

    public DateTime? ClientArrivementDate
    {
        get; 
        set;
    }
}
