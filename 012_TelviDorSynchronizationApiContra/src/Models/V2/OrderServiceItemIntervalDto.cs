/*
 * Describes one timed interval of a service item with its cost, price, tariff links and times.
 * CompletedAt is nullable. ElapsedTime is a plain stored value, and nothing here derives it from
 * StartedAt and CompletedAt.
 */
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class OrderServiceItemIntervalDto
    {
        public int Id { get; set; }
        public Guid SyncId { get; set; }
        public decimal Cost { get; set; }
        public decimal Price { get; set; }
        public decimal ModificationPrice { get; set; }
        public DateTime StartedAt { get; set; }
        public DateTime? CompletedAt { get; set; }
        public TimeSpan ElapsedTime { get; set; }
        public int OrderServiceItemId { get; set; }
        public int TariffId { get; set; }
        public int? TariffModificationId { get; set; }
    }
}
