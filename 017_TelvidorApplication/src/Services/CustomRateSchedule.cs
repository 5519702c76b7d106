/*
 * Holds a rate schedule's id, timing step, optional minimum duration and item sequence as settable
 * properties, and can return a shallow copy of itself.
 */
using System;
using System.Collections.Generic;
using Telvidor.Data.Schedule;

namespace Telvidor.Application.Services
{
    class CustomRateSchedule : IRateSchedule, ICloneable
    {
        public CustomRateSchedule(int id, TimeSpan timingStep, TimeSpan? minimumDuration, IEnumerable<IRateScheduleItem> rateScheduleItems)
        {
            Id = id;
            TimingStep = timingStep;
            MinimumDuration = minimumDuration;
            RateScheduleItems = rateScheduleItems;
        }
        
        public int Id { get; set; }
        public TimeSpan TimingStep { get; set; }
        public TimeSpan? MinimumDuration { get; set; }
        public IEnumerable<IRateScheduleItem> RateScheduleItems { get; set; }
        
        public object Clone()
        {
            // The copy is shallow, so the clone shares the same item sequence, and changes to
            // those items show in both instances.
            return MemberwiseClone();
        }
    }
}
