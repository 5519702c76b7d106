/*
 * Carries data for printed reports: a per-day report over a date range with one row per day, and a
 * worker report with a range, totals and per-worker rows. Each constructor only copies its
 * arguments, and every property stays settable.
 */
using TelviDor.Shared.Models;
using System.Collections.Generic;

namespace TelviDor.WPF.PrinterView
{
    public class ReportPerDayPrintModel
    {
        public ReportPerDayPrintModel(System.DateTime fromDate, System.DateTime toDate, 
            IEnumerable<ReportPerDayPrintItem> items)
        {
            FromDate = fromDate;
            ToDate = toDate;
            // The enumerable is stored as passed, so a deferred query is evaluated again each time
            // the report enumerates Items.
            Items = items;
        }
        public System.DateTime FromDate { get; set; }
        public System.DateTime ToDate { get; set; }

        public IEnumerable<ReportPerDayPrintItem> Items { get; set; }
    }

    public class ReportPerDayPrintItem
    {
        /// <summary>
        /// isOverall maps to IsOverAll, which lets a row be marked apart from the dated rows; the
        /// totals are not checked against each other.
        /// </summary>
        public ReportPerDayPrintItem(decimal total, decimal totalCash, decimal totalCard, decimal totalCashless, System.DateTime date, bool isOverall)
        {
            Total = total;
            TotalCash = totalCash;
            TotalCard = totalCard;
            TotalCashless = totalCashless;
            Date = date;
            IsOverAll = isOverall;
        }

        public decimal Total { get; set; }
        public decimal TotalCash { get; set; }
        public decimal TotalCard { get; set; }

        public decimal TotalCashless { get; set; }

        public bool IsOverAll { get; set; }

        public System.DateTime Date { get; set; }
    }

    public class WorkerReportPrintModel
    {
        /// <summary>
        /// waiterTotal comes before waiterSalary in the parameters, while the assignments below are
        /// in a different order; each value goes to the property of the same name.
        /// </summary>
        public WorkerReportPrintModel(System.DateTime from, System.DateTime to, 
            decimal total, decimal salaryTotal, decimal waiterTotal, decimal waiterSalary, IEnumerable<WorkerReportModel> items)
        {
            From = from;
            To = to;
            Total = total;
            SalaryTotal = salaryTotal;
            Items = items;
            WaiterSalary = waiterSalary;
            WaiterTotal = waiterTotal;
        }

        public System.DateTime From { get; set; }
        public System.DateTime To { get; set; }

        public decimal Total { get; set; }

        public decimal SalaryTotal { get; set; }

        public decimal WaiterTotal { get; set; }
        public decimal WaiterSalary { get; set; }

        public IEnumerable<WorkerReportModel> Items { get; set; }
    }
}
