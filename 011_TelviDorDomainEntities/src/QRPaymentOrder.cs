using TelviDor.Domain.Entities.Common;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// A payment for an order made by scanning a QR code.
    /// </summary>
    public class QRPaymentOrder : BaseEntity, IPaymentOrder
    {
        public int OrderId { get; set; }
        public Order Order { get; set; }

        [Column(TypeName = "decimal(16, 5)")]
        public decimal PaymentAmount { get; set; }

        public int PaymentMethodId { get; set; }
        public PaymentMethod PaymentMethod { get; set; }
    }
}
