/*
 * Cash movement within a shift: amount, type, payment method and category item, the worker who
 * created it and an optional assigned worker.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class PaymentTransaction : BaseEntity, INeedSync
    {
        public DateTime CreatedAt { get; set; }
        public string Comment { get; set; }
        [Column(TypeName = "decimal(16, 5)")]
        public decimal Amount { get; set; }
        public PaymentTransactionType PaymentTransactionType { get; set; }
        public PaymentMethod PaymentMethod { get; set; }
        public int PaymentTransactionCategoryItemId { get; set; }
        public PaymentTransactionCategoryItem PaymentTransactionCategoryItem { get; set; }
        /// <summary>
        /// CreatedWorkerId and ShiftId are non-nullable, so every transaction carries a creator and
        /// a shift id, while AssignedToWorkerId may be null.
        /// </summary>
        public int CreatedWorkerId { get; set; }
        public Worker CreatedWorker { get; set; }
        public int? AssignedToWorkerId { get; set; }
        public Worker AssignedToWorker { get; set; }
        public int ShiftId { get; set; }
        public Shift Shift { get; set; }
        public bool NeedSync { get; set; }
    }
}
