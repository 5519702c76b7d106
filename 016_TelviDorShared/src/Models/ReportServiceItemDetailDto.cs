/*
 * Detailed report entry for one timed service on an order. It holds the cost, elapsed time, tariff
 * title and limit, start, stop and cancel times, the workers who started, stopped and canceled it,
 * and its tariff intervals.
 */
using System;
using System.Collections.Generic;

namespace TelviDor.Shared.Models
{
    public class ReportServiceItemDetailDto
    {
        public int OrderServiceItemId { get; set; }
        public TimeSpan ElapsedTime { get; set; }
        public decimal Cost { get; set; }
        public DateTime StartedAt { get; set; }
        /// <summary>
        /// StoppedAt, WorkerStoppedId and CanceledAt are nullable, unlike the start fields, which
        /// always hold a value.
        /// </summary>
        public DateTime? StoppedAt { get; set; }

        public string ServiceTitle { get; set; }
        public int ServiceId { get; set; }
        public TimeSpan? TimeLimit { get; set; }

        public int WorkerStartedId { get; set; }
        public string WorkerStartedName { get; set; }

        public int? WorkerStoppedId { get; set; }
        public string WorkerStoppedName { get; set; }
        public string WorkerCanceledName { get; set; }

        public DateTime? CanceledAt { get; set; }
        /// <summary>
        /// Stored separately from CanceledAt; nothing here keeps the flag and the time consistent.
        /// </summary>
        public bool IsCanceled { get; set; }

        public IEnumerable<ReportServiceItemIntervalDto> Intervals { get; set; }
    }
}
