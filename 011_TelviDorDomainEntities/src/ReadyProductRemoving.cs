using TelviDor.Domain.Entities.Common;
using System;

namespace TelviDor.Domain.Entities;

/// <summary>
/// Ready stock of one product taken out of the warehouse by a worker.
/// </summary>
public class ReadyProductRemoving : BaseEntity
{
    public DateTime Created { get; set; }

    public decimal Count { get; set; }

    public int ProductId { get; set; }
    public Product Product { get; set; }

    public int WorkerId { get; set; }
    public Worker Worker { get; set; }
}
