/*
 * Aggregate for one service: its count, total cost, and total and average elapsed time, all stored
 * rather than computed here.
 */
using System;

namespace TelviDor.Shared.Models
{
    public class ReportServiceItemGroupedDto
    {
        public int ServiceId { get; set; }
        public string ServiceTitle { get; set; }
        public decimal Cost { get; set; }
        public TimeSpan TotalElapsedTime { get; set; }
        public TimeSpan AverageElapsedTime { get; set; }
        public int Count { get; set; }
    }
}
