/*
 * Summarises a shift with the workers and times for its opening and closing, and totals for cash,
 * card, cancel, service, income and outcome. WorkerClosedId and ClosedAt are nullable and stay
 * null until set. The totals are plain stored values that are not summed here. OrdersCounts is
 * null unless assigned. Url is "shift".
 */
using System;
using System.Collections.Generic;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class ShiftDto : IDto
    {
        public int Id { get; set; }
        public int WorkerCreatedId { get; set; }
        public int? WorkerClosedId { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime? ClosedAt { get; set; }
        public decimal Total { get; set; }
        public decimal TotalCash { get; set; }
        public decimal TotalCard { get; set; }
        public decimal TotalCancel { get; set; }
        public decimal TotalService { get; set; }
        public decimal TotalIncome { get; set; }
        public decimal TotalOutcome { get; set; }

        public IEnumerable<OrdersCount> OrdersCounts { get; set; }

        public string Url { get { return "shift"; } }
    }
}
