/*
 * Pricing schedule for one service. It holds a timing step and mode, an optional minimum duration,
 * and RateScheduleInterval rows that assign tariffs to day and time ranges.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System;
using System.Collections.Generic;

namespace TelviDor.Domain.Entities
{
    public class RateSchedule : BaseEntity, INeedSync, ISyncable, IArticul
    {
        public TimeSpan TimingStep { get; set; }
        public ServiceTimingMode TimingMode { get; set; }
        public TimeSpan? MinimumDuration { get; set; }
        public int ArticulId { get; set; }
        public bool NeedSync { get; set; }
        public int ServiceId { get; set; }
        public Service Service { get; set; }
        public ICollection<RateScheduleInterval> RateScheduleIntervals { get; set; }
    }
}
