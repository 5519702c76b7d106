/*
 * One payment of an amount to a provider, recorded with its time, a worker and the shift it
 * belongs to.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class ProviderPaymentTransaction : BaseEntity, INeedSync
    {
        /// <summary>
        /// Stored as decimal(16, 5); this type fixes no sign convention for Amount.
        /// </summary>
        [Column(TypeName = "decimal(16, 5)")]
        public decimal Amount { get; set; }
        public DateTime CreatedAt { get; set; }

        public int WorkerId { get; set; }
        public Worker Worker { get; set; }

        /// <summary>
        /// Links to Shift, not to WorkerShift as PreOrder does.
        /// </summary>
        public int ShiftId { get; set; }
        public Shift Shift { get; set; }

        public int ProviderId { get; set; }
        public Provider Provider { get; set; }



        public bool NeedSync { get; set; }
    }
}
