/*
 * Report row for one timed service item: its cost, elapsed time, start and stop, time limit, the
 * workers who started and stopped it, its hall and table, and a cancel flag.
 */
using System;

namespace TelviDor.Shared.Models
{
    public class ReportServiceItemDto
    {
        public bool IsCanceled { get; set; }
        public int OrderServiceItemId { get; set; }
        /// <summary>
        /// Stored rather than computed from StartedAt and StoppedAt, so it can differ from the span
        /// between them.
        /// </summary>
        public TimeSpan ElapsedTime { get; set; }
        public decimal Cost { get; set; }
        public DateTime StartedAt { get; set; }
        public DateTime? StoppedAt { get; set; }

        public string ServiceTitle { get; set; }
        public int ServiceId { get; set; }
        /// <summary>
        /// Nullable; null means no limit value is recorded.
        /// </summary>
        public TimeSpan? TimeLimit { get; set; }

        public int WorkerStartedId { get; set; }
        public string WorkerStartedName { get; set; }

        public int? WorkerStoppedId { get; set; }
        public string WorkerStoppedName { get; set; }

        public string HallTitle { get; set; }
        public string TableTitle { get; set; }
    }
}
