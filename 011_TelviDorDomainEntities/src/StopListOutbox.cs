/*
 * Queued product quantity entries with a product name and id, an unlimited flag and a timestamp.
 * Sent and SentAt mark delivery, and CreatedAt defaults to local DateTime.Now at construction.
 */
using TelviDor.Domain.Entities.Common;
using System;

namespace TelviDor.Domain.Entities
{
    public class StopListOutbox : BaseEntity
    {
        public int ProductId { get; set; }
        public string ProductName { get; set; }
        public int ArticulId { get; set; }
        public decimal Quantity { get; set; }
        public bool IsUnlimited { get; set; } = false;
        public DateTime Timestamp { get; set; }
        public bool Sent { get; set; }
        public DateTime? SentAt { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.Now;
    }
}
