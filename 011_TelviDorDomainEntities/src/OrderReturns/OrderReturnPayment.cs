using TelviDor.Domain.Entities.Common;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// The money paid back for a return and the payment method it went through.
    /// </summary>
    public class OrderReturnPayment : BaseEntity
    {
        public int OrderReturnId { get; set; }
        public OrderReturn OrderReturn { get; set; }

        [Column(TypeName = "decimal(16, 5)")]
        public decimal Amount { get; set; }

        public int PaymentMethodId { get; set; }
        public PaymentMethod PaymentMethod { get; set; }
        public Guid SyncId { get; set; } = Guid.NewGuid();
    }
}
