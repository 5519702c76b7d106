/*
 * Records one timed service on an order. It holds the service and order ids, the cost, the elapsed
 * time with an optional limit and minimum duration, and the creation time. It also records the
 * workers who started, stopped or cancelled it, and its OrderServiceItemInterval rows.
 */
using TelviDor.Domain.Entities.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class OrderServiceItem : BaseEntity, INeedSync, ISyncable, IArticul
    {
        /// <summary>
        /// Non-nullable here, unlike the nullable SyncId of the transaction base. The initializer
        /// gives each new item its own Guid.
        /// </summary>
        public Guid SyncId { get; set; } = Guid.NewGuid();

        [Column(TypeName = "decimal(16, 5)")]
        public decimal Cost { get; set; }
        public bool IsStarted { get; set; }
        public TimeSpan? TimeLimit { get; set; }
        public TimeSpan ElapsedTime { get; set; }
        public DateTime CreatedAt { get; set; }
        public TimeSpan? MinimumDuration { get; set; }
        public int ServiceId { get; set; }
        public Service Service { get; set; }
        public int OrderId { get; set; }
        public Order Order { get; set; }
        public ICollection<OrderServiceItemInterval> Intervals { get; set; }
        /// <summary>
        /// The starting worker id is a required int, while the stopping and cancelling worker ids
        /// are nullable. An item can therefore be stored with neither of those set.
        /// </summary>
        public int WorkerStartedId { get; set; }
        public Worker WorkerStarted { get; set; }

        public int? WorkerStoppedId { get; set; }
        public Worker WorkerStopped { get; set; }
        public bool IsCanceled { get; set; }

        public int? WorkerCanceledId { get; set; }
        public Worker WorkerCanceled { get; set; }
        public DateTime? CanceledAt { get; set; }


        public bool NeedSync { get; set; }

        public int ArticulId { get; set; }
        /// <summary>
        /// The same flag name also exists on Service; this copy is stored per order item.
        /// </summary>
        public bool UseServicePercentage { get; set; }
    }
}
