/*
 * Filters and pages the order-debt report by date range, worker, phone number, shift number and
 * order type, plus an IgnoreDate flag.
 */
using System;

namespace TelviDor.Shared.DTO
{
    public class ReportOrderDebtQuery
    {
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        public int WorkerId { get; set; }
        public int CurrentPage { get; set; }
        public int PageSize { get; set; }
        public string PhoneNumber { get; set; }
        public string ShiftNumber { get; set; }
        public bool IgnoreDate { get; set; }
        public int OrderType { get; set; }
    }
}
