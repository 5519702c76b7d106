using System;

namespace TelviDor.Domain.Entities.Filters
{
    /// <summary>
    /// Filter of the table order report. A zero id leaves that filter off; ShiftId is applied only
    /// when it parses as a number.
    /// </summary>
    public class TableOrderReportFilter
    {
        public int? WorkerClosedId { get; set; }
        public int? WorkerCreatedId { get; set; }
        public int TableId { get; set; }
        public int HallId { get; set; }
        public string ShiftId { get; set; }
        public bool IgnoreDate { get; set; }
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        public bool UsePagination { get; set; }
        public int CurrentPage { get; set; }
        public int PageSize { get; set; }
    }
}
