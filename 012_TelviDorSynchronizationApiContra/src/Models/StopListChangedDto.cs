/*
 * Stock change for a product: quantity, an unlimited flag, and a timestamp.
 */
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models;

public class StopListChangedDto
{
    public int ProductId { get; set; }
    public decimal Quantity { get; set; }
    public bool IsUnlimited { get; set; }
    public DateTime Timestamp { get; set; }
}
