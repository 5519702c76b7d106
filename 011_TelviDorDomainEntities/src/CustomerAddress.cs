/*
 * One delivery address of a customer, linked back by CustomerId, with optional coordinates,
 * apartment details, a comment and a per-address delivery price.
 */
using TelviDor.Domain.Entities.Common;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class CustomerAddress : BaseEntity, INeedSync
    {
        public string Address { get; set; }
        public int CustomerId { get; set; }
        public Customer Customer { get; set; }

        public Location Location { get; set; }
        public bool NeedSync { get; set; }

        /// <summary>
        /// decimal(16, 5) keeps up to 11 digits before the point and 5 after, so a price of 12500.5
        /// is stored exactly.
        /// </summary>
        [Column(TypeName = "decimal(16, 5)")]
        public decimal DeliveryPrice { get; set; }

        public string AddressComment { get; set; }
        public string FloorNumber { get; set; }
        public string FlatNumber { get; set; }
        public string Entrance { get; set; }
    }
}
