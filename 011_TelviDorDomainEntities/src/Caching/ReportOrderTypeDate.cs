namespace TelviDor.Domain.Caching
{
    /// <summary>
    /// Number of orders of one type closed on one day.
    /// </summary>
    public class ReportOrderTypeDate
    {
        public int Year { get; set; }
        public int Month { get; set; }
        public int Day { get; set; }
        public int Count { get; set; }
    }
}
