/*
 * Describes a timed service attached to an order: cost, limits, elapsed time, the start, stop and
 * cancel workers, and a list of intervals. It has its own route and also sits nested in
 * OrderDto.ServiceItem.
 */
using System;
using System.Collections.Generic;
using TelviDor.Domain.Entities;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class OrderServiceItemDto : IDto
    {
        public int Id { get; set; }
        public Guid SyncId { get; set; }
        public decimal Cost { get; set; }
        public bool IsStarted { get; set; }
        public decimal RemainingLimitCost { get; set; }
        /// <summary>
        /// TimeLimit and MinimumDuration are nullable, so a service can be sent without either.
        /// ElapsedTime is always present and defaults to zero.
        /// </summary>
        public TimeSpan? TimeLimit { get; set; }
        public TimeSpan ElapsedTime { get; set; }
        public DateTime CreatedAt { get; set; }
        public TimeSpan? MinimumDuration { get; set; }
        public int ServiceId { get; set; }
        public int OrderId { get; set; }
        public int WorkerStartedId { get; set; }
        /// <summary>
        /// The stopping and cancelling workers are optional, while WorkerStartedId is required.
        /// </summary>
        public int? WorkerStoppedId { get; set; }
        public bool IsCanceled { get; set; }
        public bool UseServicePercentage { get; set; }
        public int? WorkerCanceledId { get; set; }
        public DateTime? CanceledAt { get; set; }
        public IEnumerable<OrderServiceItemIntervalDto> Intervals { get; set; }

        public string Url => "OrderServiceItem";
    }
}
