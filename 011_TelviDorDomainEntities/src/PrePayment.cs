using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// Money paid ahead against a PreOrder. Cancellation is recorded in place, not by deleting the
    /// row.
    /// </summary>
    public class PrePayment : BaseEntity
    {
        public DateTime CreatedAt { get; set; }
        public DateTime? CanceledAt { get; set; }

        /// <summary>
        /// decimal(16, 5), so at most 5 fractional digits are stored.
        /// </summary>
        [Column(TypeName = "decimal(16, 5)")]
        public decimal PaymentAmount { get; set; }

        public int WorkerId { get; set; }
        public Worker Worker { get; set; }


        //! WorkerShift that had produced the prePayment
        public int WorkerShiftId { get; set; }
        //! WorkerShift that had produced the prePayment
        public WorkerShift WorkerShift { get; set; }
        //! WorkerShift that had canceled the prePayment
        public int? CanceledWorkerShiftId { get; set; }
        //! WorkerShift that had canceled the prePayment
        public WorkerShift CanceledWorkerShift { get; set; }

        //! Worker that had canceled the prePayment
        public int? CanceledWorkerId { get; set; }
        //! Worker that had canceled the prePayment
        public Worker CanceledWorker { get; set; }

        public int PreOrderId { get; set; }

        public PreOrder PreOrder { get; set; }

        /// <summary>
        /// State should agree with CanceledAt and the Canceled* ids. Nothing here keeps them in
        /// step.
        /// </summary>
        public PrePaymentState State { get; set; }

        public PaymentMethod PaymentMethod { get; set; }
        /// <summary>
        /// The method decides how the money counts, for example cash or card through its GuidId
        /// flags.
        /// </summary>
        public int PaymentMethodId { get; set; }
        /// <summary>
        /// Generated per instance. Sync matches on it, so keep the stored value once saved.
        /// </summary>
        public Guid? SyncId { get; set; } = Guid.NewGuid();
    }
}
