/*
 * Holds one excluded product as a ProductId key plus a required Product navigation, alongside the
 * category-level exclusion entity.
 */
using TelviDor.Domain.Entities.Common;
using System.ComponentModel.DataAnnotations;

namespace TelviDor.Domain.Entities.Loyalty
{
    /// <summary>
    /// Product-level exclusions for loyalty rewards.
    /// </summary>
    public class LoyaltyExcludedProduct : BaseEntity
    {
        public int ProductId { get; set; }

        [Required]
        public Product Product { get; set; }
    }
}
