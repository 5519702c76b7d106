/*
 * Stores one photo path for a product, referenced only by ProductId.
 */
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    public class ProductPhoto : BaseEntity
    {
        public int ProductId { get; set; }
        public string PhotoPath { get; set; }
    }
}
