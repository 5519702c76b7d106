/*
 * Queries the overall report by date range, shift or order type, with a named strategy.
 */
using System;

namespace TelviDor.Shared.DTO
{
    public class ReportOverallQuery
    {
        public static string ShiftStratey = "shift";
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        public int ShiftId { get; set; }
        public int? OrderType { get; set; }
        public string Strategy { get; set; }
    }
}
