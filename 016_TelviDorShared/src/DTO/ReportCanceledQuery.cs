/*
 * Filters and pages the canceled-orders report by date range, reason, write-off, worker, order
 * type and shift.
 */
using System;

namespace TelviDor.Shared.DTO
{
    public class ReportCanceledQuery
    {
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        public int CurrentPage { get; set; }
        public int PageSize { get; set; }
        public bool IgnorePagination { get; set; }
        public int ReasonId { get; set; }
        /// <summary>
        /// The only nullable filter here, giving a third state besides true and false.
        /// </summary>
        public bool? WithWriteoff { get; set; }
        public int WorkerId { get; set; }
        public int OrderType { get; set; }
        public string ShiftNumber { get; set; }
        public bool IgnoreDate { get; set; }
    }
}
