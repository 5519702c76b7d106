/*
 * Filters the table report by date range, creating and closing worker, table, hall and shift, with
 * flags for pagination and for ignoring dates.
 */
using System;

namespace TelviDor.Shared.DTO
{
    public class ReportTableQuery
    {
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        public int CurrentPage { get; set; }
        public int PageSize { get; set; }
        public int WorkerCreatedId { get; set; }
        public int WorkerClosedId { get; set; }
        public int TableId { get; set; }
        public int HallId { get; set; }
        /// <summary>
        /// A string, unlike the numeric ids beside it.
        /// </summary>
        public string ShiftId { get; set; }
        public bool UsePagination { get; set; }
        public bool IgnoreDate { get; set; }
    }
}
