/*
 * Snapshot of one kiosk order for reconciliation: its id, state, creation time and two boolean
 * flags.
 */
using TelviDor.Domain.Enumerations;
using System;

namespace Telvidor.Application.Contract.Models
{
    public class KioskOrderReconcileItem
    {
        public int OrderId { get; set; }
        public KioskOrderState State { get; set; }
        public bool PaymentUncertain { get; set; }
        public bool HasQuavonoOrder { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
