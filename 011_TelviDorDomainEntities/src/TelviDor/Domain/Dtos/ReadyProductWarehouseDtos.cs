/*
 * Flat ready-product stock row: drops IsActive and navigations, adds ArticulId absent from the
 * entity.
 */
using System;

namespace TelviDor.Domain.Dtos;

public class ReadyProductWarehouseDtos
{
    public int Id { get; set; }

    public DateTime LastUpdated { get; set; }

    public decimal Remainder { get; set; }

    public int ProductId { get; set; }

    public int ArticulId { get; set; }
}
