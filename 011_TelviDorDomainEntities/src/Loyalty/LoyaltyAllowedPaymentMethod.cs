using TelviDor.Domain.Entities.Common;
using System.ComponentModel.DataAnnotations;

namespace TelviDor.Domain.Entities.Loyalty
{
    /// <summary>
    /// Payment methods allowed for loyalty rewards.
    /// If empty, ALL payment methods are allowed.
    /// </summary>
    public class LoyaltyAllowedPaymentMethod : BaseEntity
    {
        /// <summary>
        /// Each row admits one payment method; [Required] rejects a row with no PaymentMethod.
        /// </summary>
        public int PaymentMethodId { get; set; }

        [Required]
        public PaymentMethod PaymentMethod { get; set; }
    }
}
