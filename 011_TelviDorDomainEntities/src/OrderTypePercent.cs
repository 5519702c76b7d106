/*
 * Pair of percentages for an order type, one for orders with a phone number and one for orders
 * without, plus an active flag.
 */
using TelviDor.Domain.Entities.Common;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class OrderTypePercent : BaseEntity
    {
        public OrderType OrderType { get; set; }//.Delivery, OrderType.DineIn
        [Column(TypeName = "decimal(16, 5)")]
        public decimal PercentWithPhoneNumber { get; set; }
        [Column(TypeName = "decimal(16, 5)")]
        public decimal PercentWithoutPhoneNumber { get; set; }
        public bool IsActive { get; set; }

        /// <summary>
        /// Copies Id, IsActive, OrderType and both percentages into a new instance, so settings can
        /// be edited on the copy without changing this one.
        /// </summary>
        public OrderTypePercent Clone()
        {
            return new OrderTypePercent
            {
                Id = Id,
                IsActive = IsActive,
                OrderType = OrderType,
                PercentWithPhoneNumber = PercentWithPhoneNumber,
                PercentWithoutPhoneNumber = PercentWithoutPhoneNumber
            };
        }

    }
}
