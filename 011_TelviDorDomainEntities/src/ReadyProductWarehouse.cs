/*
 * Stock row for one product, with its decimal remainder, an active flag and the time it was last
 * updated.
 */
using TelviDor.Domain.Entities.Common;
using System;

namespace TelviDor.Domain.Entities;

public class ReadyProductWarehouse : BaseEntity
{
    public DateTime LastUpdated { get; set; }

    public bool IsActive { get; set; }

    public decimal Remainder { get; set; }

    public int ProductId { get; set; }
    public Product Product { get; set; }
}
