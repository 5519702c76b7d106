/*
 * Product sales row for a time window, with formatted bounds and a two-decimal average.
 */
using System;

namespace TelviDor.Shared.Models.ReportModels
{
    public class ReportProductsByDayOfWeek
    {
        public TimeSpan FromHour { get; set; }
        public TimeSpan ToHour { get; set; }
        public decimal AverageSoldQuantity { get; set; }
        public int ProductId { get; set; }
        public string ProductTitle { get; set; }
        /// <summary>
        /// Math.Round defaults to banker's rounding: 1.005 gives 1.00, while 1.015 gives 1.02.
        /// </summary>
        public decimal RoundedQuantity => Math.Round(AverageSoldQuantity, 2);

        public decimal SoldCount { get; set; }
        public double OrderItemsCount { get; set; }

        public string FromHourString => ToReadble(FromHour);
        public string ToHourString => ToReadble(ToHour);
        /// <summary>
        /// Pads hours and minutes to two digits, so 9 h 5 min gives 09:05; the days part is
        /// dropped, so 1.02:30 gives 02:30.
        /// </summary>
        private string ToReadble(TimeSpan time)
        {
            string hour = time.Hours <= 9 ? $"0{time.Hours}" : time.Hours.ToString();
            string minute = time.Minutes <= 9 ? $"0{time.Minutes}" : time.Minutes.ToString();

            return hour + ":" + minute;
        }
    }
}
