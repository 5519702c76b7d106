/*
 * One schedule row: a weekday with Start and End TimeSpan values, mapped to the tariff that
 * applies.
 */
using TelviDor.Domain.Entities.Common;
using System;

namespace TelviDor.Domain.Entities
{
    public class RateScheduleInterval : BaseEntity
    {
        public DayOfWeek Day { get; set; }
        public TimeSpan Start { get; set; }
        public TimeSpan End { get; set; }

        public int RateScheduleId { get; set; }
        public RateSchedule RateSchedule { get; set; }

        public int TariffId { get; set; }
        public Tariff Tariff { get; set; }
    }
}
