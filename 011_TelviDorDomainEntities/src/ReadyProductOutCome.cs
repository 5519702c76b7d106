/*
 * Ready products going out against one order, with the time recorded and their item lines.
 */
using TelviDor.Domain.Entities.Common;
using System;
using System.Collections.Generic;


namespace TelviDor.Domain.Entities;

public class ReadyProductOutCome : BaseEntity
{
    public DateTime Created { get; set; }

    public int OrderId { get; set; }
    public Order Order { get; set; }

    public ICollection<ReadyProductOutComeItem> ReadyProductOutComeItems { get; set; }
}
