/*
 * Stores a single price as decimal(16, 5), with up to five fractional digits.
 */
using TelviDor.Domain.Entities.Common;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class DeliveryPrice : BaseEntity
    {
        [Column(TypeName = "decimal(16, 5)")]
        public decimal Price { get; set; }
    }
}
