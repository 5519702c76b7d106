using TelviDor.Domain.Entities.Common;
using System.ComponentModel.DataAnnotations;

namespace TelviDor.Domain.Entities.Loyalty
{
    /// <summary>
    /// Category-level exclusions for loyalty rewards.
    /// Products in these categories cannot be redeemed via free-voucher rewards.
    /// </summary>
    public class LoyaltyExcludedCategory : BaseEntity
    {
        /// <summary>
        /// Excluding a category blocks every product in it; single products go in
        /// LoyaltyExcludedProduct.
        /// </summary>
        public int CategoryId { get; set; }

        [Required]
        public ProductCategory Category { get; set; }
    }
}
