/*
 * Describes an order just created from a kiosk. It holds the id, type, number, creation time,
 * total, items and kiosk state, plus flags for an uncertain payment and a Quavono order.
 */
using Telvidor.Application.Contract.Models.Common;

using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;

using System;
using System.Collections.Generic;

namespace Telvidor.Application.Contract.Models
{
    public class KioskOrderCreatedDto
    {
        public int Id { get; set; }

        public OrderType OrderType { get; set; }

        public string OrderNumber { get; set; }

        public DateTime CreatedAt { get; set; }

        public decimal Total { get; set; }

        public IEnumerable<IAmOrderItem> OrderItems { get; set; }

        public KioskOrderState State { get; set; }

        public bool PaymentUncertain { get; set; }

        public bool HasQuavonoOrder { get; set; }
    }
}
