/*
 * Combinable bit flags for order views; Delivery aliases Deliver.
 */
using TelviDor.Domain.Entities.Common;
using System;

namespace TelviDor.Domain.Entities;

[Flags]
public enum PrinterView
{
    /// <summary>
    /// Zero, so it means no bits set.
    /// </summary>
    Table = 0,
    TakeAway = 1,
    Deliver = 2,
    Hall = 4,
    CallCenter = 8,
    QrCode = 32,
    Delivery = Deliver,
    /// <summary>
    /// Value 10, Deliver plus CallCenter.
    /// </summary>
    CallCenterDelivery = CallCenter | Deliver
}
