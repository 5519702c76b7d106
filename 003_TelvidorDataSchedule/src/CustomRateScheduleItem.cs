/*
 * A settable record of one weekly schedule slot: its day, its start and end times, and the tariff
 * id, price and title that apply in it. RateScheduleFilter matches it using only the hour parts of
 * Start and End.
 */
using System;

namespace Telvidor.Data.Schedule
{
    public class CustomRateScheduleItem : IRateScheduleItem
    {
        public CustomRateScheduleItem()
        {
        }

        /// <summary>
        /// Copies each argument to its property unchanged; start is not checked against end.
        /// </summary>
        public CustomRateScheduleItem(DayOfWeek day, TimeSpan start, TimeSpan end,
            int rateScheduleId, int tariffId, decimal tariffPrice, string tariffTitle)
        {
            Day = day;
            Start = start;
            End = end;
            RateScheduleId = rateScheduleId;
            TariffId = tariffId;
            TariffPrice = tariffPrice;
            TariffTitle = tariffTitle;
        }

        public DayOfWeek Day { get; set; }
        public TimeSpan Start { get; set; }
        public TimeSpan End { get; set; }

        public int RateScheduleId { get; set; }
        public int TariffId { get; set; }
        public decimal TariffPrice { get; set; }
        public string TariffTitle { get; set; }
    }
}
