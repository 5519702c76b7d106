/*
 * Order from a mobile client, with its items.
 */
using TelviDor.Domain.Entities;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class MobileOrder
    {
        public int Id { get; set; }
        /// <summary>
        /// Creator and table are nullable, so an order may have neither.
        /// </summary>
        public int? WorkerCreateId { get; set; }
        public int? TableModelId { get; set; }
        public string Comment { get; set; }
        public string KitchenComment { get; set; }
        public ICollection<MobileOrderItem> OrderItems { get; set; }
    }

    public class MobileOrderItem
    {
        public int Id { get; set; }
        /// <summary>
        /// Take-away is flagged on each item, not on the order.
        /// </summary>
        public bool IsTakeAway { get; set; }
        public int OrderId { get; set; }
        public int ProductId { get; set; }
        public decimal Price { get; set; }
        public decimal Count { get; set; }
        /// <summary>
        /// Total is stored as sent, not derived from Price and Count.
        /// </summary>
        public decimal Total { get; set; }
        public int GuestIdentity { get; set; }
    }
}
