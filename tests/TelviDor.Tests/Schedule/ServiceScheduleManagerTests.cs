/*
 * Tests how ServiceScheduleManager splits a running interval where the Monday tariff changes,
 * prices each part and enforces a time limit. Each test builds the same four-item schedule with a
 * settable clock and starts an interval at 13:40, then moves the clock forward and calls
 * ObserveSchedule, which closes or splits intervals for the new time. The tests set time only
 * through Clock, so Now is moved before each ObserveSchedule call.
 */
using Telvidor.Data.Schedule;
using Telvidor.Data.Schedule.Exceptions;
using Xunit;

namespace TelviDor.Tests.Schedule
{
    public class ServiceScheduleManagerTests
    {
        /// <summary>
        /// Now is set by hand, so tests step time forward instead of waiting.
        /// </summary>
        private class Clock : IScheduleDateTime
        {
            public DateTime Now { get; set; }
        }

        private class Schedule : IRateSchedule
        {
            public int Id { get; set; }
            public TimeSpan TimingStep { get; set; }
            public TimeSpan? MinimumDuration { get; set; }
            public IEnumerable<IRateScheduleItem> RateScheduleItems { get; set; }
            /// <summary>
            /// MemberwiseClone copies only references, so a clone shares the same item list.
            /// </summary>
            public object Clone() => MemberwiseClone();
        }

        // Day tariff 13:00-15:00, Evening 15:00-16:00, Night 16:00-17:00 on Mondays; the interval starts at the clock's 13:40.
        private static ServiceScheduleManager StartedOnMondayAt1340(Clock clock)
        {
            // The asserts read back the fifth and sixth arguments as TariffId and Price: Day 1 at
            // 60, Evening 2 at 120, Night 3 at 180 per hour; both Day items carry tariff 1.
            var schedule = new Schedule
            {
                TimingStep = TimeSpan.FromMinutes(10),
                RateScheduleItems = new[]
                {
                    new CustomRateScheduleItem(DayOfWeek.Monday, TimeSpan.FromHours(13), TimeSpan.FromHours(14), 1, 1, 60, "Day"),
                    new CustomRateScheduleItem(DayOfWeek.Monday, TimeSpan.FromHours(14), TimeSpan.FromHours(15), 1, 1, 60, "Day"),
                    new CustomRateScheduleItem(DayOfWeek.Monday, TimeSpan.FromHours(15), TimeSpan.FromHours(16), 1, 2, 120, "Evening"),
                    new CustomRateScheduleItem(DayOfWeek.Monday, TimeSpan.FromHours(16), TimeSpan.FromHours(17), 1, 3, 180, "Night"),
                }
            };
            var manager = new ServiceScheduleManager(schedule, false, null, null, clock);
            manager.StartInterval();
            return manager;
        }

        [Fact]
        public void ObserveSchedule_SplitsRunningIntervalAtHourWhereTariffChanges()
        {
            // The date is a Monday, so the Monday items apply.
            var monday = new DateTime(2026, 12, 14);
            var clock = new Clock { Now = monday.AddHours(13).AddMinutes(40) };
            var manager = StartedOnMondayAt1340(clock);

            clock.Now = monday.AddHours(15).AddMinutes(20);
            manager.ObserveSchedule();

            var intervals = manager.Intervals.OrderBy(t => t.StartedAt).ToList();
            // Two intervals, not three: the 14:00 edge between the two Day items keeps tariff 1
            // and splits nothing.
            Assert.Equal(2, intervals.Count);
            Assert.Equal(1, intervals[0].TariffId);
            Assert.Equal(monday.AddHours(15), intervals[0].EndedAt);
            // CurrentInterval is the very object listed last in Intervals, not a copy.
            Assert.Same(intervals[1], manager.CurrentInterval);
            Assert.Equal(2, intervals[1].TariffId);
            Assert.Equal(120m, intervals[1].Price);
            Assert.Equal(monday.AddHours(15), intervals[1].StartedAt);
            Assert.Null(intervals[1].EndedAt);
            // 80 min at 60/h = 80 and 20 min at 120/h = 40, each rounded up to the next hundred.
            Assert.Equal(200m, manager.Cost);
        }

        [Fact]
        public void ObserveSchedule_DoesNotSplitAtHourNotYetReached()
        {
            var monday = new DateTime(2026, 12, 14);
            var clock = new Clock { Now = monday.AddHours(13).AddMinutes(40) };
            var manager = StartedOnMondayAt1340(clock);

            clock.Now = monday.AddHours(15).AddMinutes(50);
            manager.ObserveSchedule();

            // Only the 15:00 split has happened; the Night edge at 16:00 lies ahead of 15:50, so
            // the Evening interval stays open.
            Assert.Equal(2, manager.Intervals.Count());
            Assert.Equal(2, manager.CurrentInterval.TariffId);
            Assert.Null(manager.CurrentInterval.EndedAt);
            // 15:50 - 13:40 = 130 minutes, counted across both intervals.
            Assert.Equal(TimeSpan.FromMinutes(130), manager.ElapsedTimeSpan);
        }

        [Fact]
        public void SetTimeLimit_AfterTheLimitRanOut_RejectsALimitBelowTheElapsedTime()
        {
            var monday = new DateTime(2026, 12, 14);
            var clock = new Clock { Now = monday.AddHours(13).AddMinutes(40) };
            var manager = StartedOnMondayAt1340(clock);
            // 30 minutes from 13:40 end at 14:10.
            manager.SetTimeLimit(TimeSpan.FromMinutes(30));

            // The 30 min limit runs out at 14:10, where the interval is closed.
            clock.Now = monday.AddHours(14).AddMinutes(20);
            manager.ObserveSchedule();

            // After the interval closed at 14:10, 30 minutes have elapsed, so a 20 minute limit is
            // below that and is refused.
            Assert.Throws<TimeLimitException>(() => manager.SetTimeLimit(TimeSpan.FromMinutes(20)));
            // The refused call leaves the limit at 30 minutes.
            Assert.Equal(TimeSpan.FromMinutes(30), manager.TimeLimit);
        }
    }
}
