/*
 * Finds the tariff that a weekly rate schedule assigns to a one-hour slot on a given day. Callers
 * first set the slot with WithInterval or WithCurrentInterval, which store it in mutable fields,
 * and then call GetOrDefault. When no clock is given, ScheduleDateTime is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telvidor.Data.Schedule
{
    public class RateScheduleFilter
    {
        private readonly IEnumerable<IRateScheduleItem> _rateScheduleItemDtos;
        private readonly IScheduleDateTime _scheduleDateTime;
        private TimeSpan _from;

        private TimeSpan _to;

        public RateScheduleFilter(IEnumerable<IRateScheduleItem> rateScheduleItemDtos, IScheduleDateTime scheduleDateTime = null)
        {
            _rateScheduleItemDtos = rateScheduleItemDtos;
            _scheduleDateTime = scheduleDateTime;
            if (_scheduleDateTime == null)
            {
                _scheduleDateTime = new ScheduleDateTime();
            }
        }

        public RateScheduleFilter WithInterval(TimeSpan from, TimeSpan to)
        {
            _from = from;
            _to = to;
            return this;
        }

        public RateScheduleFilter WithCurrentInterval()
        {
            DateTime now = _scheduleDateTime.Now;
            // Builds the slot around the clock's current hour. At 23:40 the end is 24:00, whose
            // Hours is 0, so it matches items that end at hour 0.
            _from = new TimeSpan(now.TimeOfDay.Hours, 0, 0);
            _to = new TimeSpan(now.TimeOfDay.Hours + 1, 0, 0);

            return this;
        }

        public RateScheduleFilterResult GetOrDefault(DayOfWeek dayOfWeek)
        {
            // Compares only the Hours parts of start and end, ignoring minutes, and the first
            // match in enumeration order wins.
            IRateScheduleItem rateScheduleItemDto = _rateScheduleItemDtos
                .Where(t => t.Start.Hours == _from.Hours)
                .Where(t => t.End.Hours == _to.Hours)
                .Where(t => t.Day == dayOfWeek)
                .FirstOrDefault();

            // No match gives tariff 0, a null title and price 0; a match whose tariff id is 0 also
            // forces the price to 0.
            return new RateScheduleFilterResult(
                rateScheduleItemDto == null ? 0 : rateScheduleItemDto.TariffId,
                rateScheduleItemDto?.TariffTitle,
                rateScheduleItemDto == null || rateScheduleItemDto.TariffId == 0 ? Decimal.Zero : rateScheduleItemDto.TariffPrice, 
                dayOfWeek);
        }
    }

    public class RateScheduleFilterResult
    {
        public RateScheduleFilterResult(int tariffId, string tariffTitle, decimal price, DayOfWeek day)
        {
            TariffTitle = tariffTitle;
            TariffId = tariffId;
            Price = price;
            Day = day;
        }
        
        public string TariffTitle { get; set; }
        public int TariffId { get; set; }
        public decimal Price { get; set; }
        public DayOfWeek Day { get; set; }
    }
}
