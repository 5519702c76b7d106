/*
 * Worker report shapes: a summary with worker id, name, type, salary and several totals, and a
 * detail row for a sold product with price, totals, worker percent, date and modifiers.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using System;
using System.Collections.Generic;

namespace TelviDor.Shared.Models
{
    public class WorkerReportModel
    {
        /// <summary>
        /// WorkerId is nullable, so a summary row may carry no worker.
        /// </summary>
        public int? WorkerId { get; set; }

        public string FIO { get; set; }

        public decimal Salary { get; set; }

        public decimal OrderItemTotal { get; set; }
        public decimal OrdersTotal { get; set; }
        public decimal TotalFromCreatedOrder { get; set; }
        public decimal TotalFromCompletedOrder { get; set; }
        public decimal TotalWaiter { get; set; }

        public int OrderId { get; set; }

        public WorkerType WorkerType { get; set; }
    }

    /// <summary>
    /// OrderType and IsCallCenter satisfy IHaveOrderTypeAndCallCenter.
    /// </summary>
    public class WorkerReportDetailModel : IHaveOrderTypeAndCallCenter
    {
        public string ProductTitle { get; set; }

        public decimal Count { get; set; }

        public decimal Price { get; set; }

        public decimal Total { get; set; }

        public decimal GaveTotal { get; set; }
        public decimal WorkerPercent { get; set; }
        public DateTime Date { get; set; }
        public OrderType OrderType { get; set; }
        public bool IsCallCenter { get; set; }

        /// <summary>
        /// Modifiers uses the same shape as the order report's item lines.
        /// </summary>
        public IEnumerable<OrderItemModifierReportDto> Modifiers { get; set; }
    }
}
