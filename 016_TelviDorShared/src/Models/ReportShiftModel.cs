/*
 * Summary of one shift: open and close times and staff, a total with its cash, card and external
 * parts, change, order count, discount, delivery and cashback.
 */
using TelviDor.Domain.Entities;
using System;

namespace TelviDor.Shared.Models
{
    public class ReportShiftModel
    {
        public int ShiftId { get; set; }

        public DateTime Created { get; set; }

        /// <summary>
        /// Closed is a non-nullable DateTime, so it reads DateTime.MinValue when unset.
        /// </summary>
        public DateTime Closed { get; set; }

        public decimal Total { get; set; }

        public decimal TotalCash { get; set; }

        public decimal TotalCard { get; set; }

        public decimal Change { get; set; }

        public int OrdersCount { get; set; }

        public string CreatedBy { get; set; }

        public string ClosedBy { get; set; }

        public decimal Discount { get; set; }

        public decimal DeliverPrice { get; set; }
        public decimal Cashback { get; set; }

        public decimal TotalExternalAmount { get; set; }
    }
}
