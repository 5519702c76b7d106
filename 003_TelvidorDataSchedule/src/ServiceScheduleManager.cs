/*
 * Tracks the billed time of one service as a list of intervals, each tied to the tariff that the
 * weekly rate schedule gives for its hour, and derives elapsed time, cost and the expected end
 * under an optional time limit. Callers drive it through StartInterval, ObserveSchedule,
 * StopWithObserve, SetTimeLimit and AddModification. ObserveSchedule splits the open interval at
 * each hour where the tariff changes and reports when the limit is used up. An interval whose
 * StartedAt is DateTime.MinValue is an unstarted placeholder. Every interval receives the injected
 * clock, and all tariff lookups go through one shared RateScheduleFilter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telvidor.Data.Schedule.Exceptions;

namespace Telvidor.Data.Schedule
{
    public class ServiceScheduleManager
    {
        private readonly IScheduleDateTime _scheduleDateTime;

        /// <summary>
        /// This filter is stateful: WithInterval and WithCurrentInterval overwrite its hour range,
        /// so each lookup must set the range right before calling GetOrDefault.
        /// </summary>
        private RateScheduleFilter _filter;

        /// <summary>
        /// Kept in insertion order; CurrentInterval, not list position, decides which interval is
        /// active.
        /// </summary>
        private ObservableCollection<IOrderServiceItemIntervalData> _intervals;

        public string Id { get; set; } 

        /// <summary>
        /// With a limit, the cost is predicted up to the limit's end. Without one, it covers
        /// elapsed time plus any unused minimum duration.
        /// </summary>
        public decimal Cost
        {
            get
            {
                if (TimeLimit.HasValue)
                {
                    return CalculateTimeLimitCost();
                }

                return CalculateDefaultCost();
            }
        }

        /// <summary>
        /// Null when there is no limit or the limit is zero; CalculateExpectedClosedDate may throw.
        /// </summary>
        public DateTime? ExpectedClosedAt => CalculateExpectedClosedDate(TimeLimit.HasValue ? TimeLimit.Value : TimeSpan.Zero);

        /// <summary>
        /// Puts the total elapsed time on today's date as a clock time and drops whole days: 25
        /// hours 10 minutes shows as 01:10.
        /// </summary>
        public DateTime ElapsedTime
        {
            get
            {
                DateTime now = _scheduleDateTime.Now;
                TimeSpan timeSpan = TimeSpan.FromMinutes(Intervals.Sum(t => t.ElapsedTime.TotalMinutes));
                return new DateTime(now.Year, now.Month, now.Day, 
                    timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
            }
        }

        /// <summary>
        /// The full total, whole days included, unlike ElapsedTime.
        /// </summary>
        public TimeSpan ElapsedTimeSpan
        {
            get
            {
                return TimeSpan.FromMinutes(Intervals.Sum(t => t.ElapsedTime.TotalMinutes));
            }
        }

        public bool IsStarted { get; set; }

        public bool TimeLimitSet => TimeLimit.HasValue;

        /// <summary>
        /// Zero without a limit. Otherwise the unused part of the limit is priced hour by hour from
        /// now; for example, a 3h limit with 1h20m elapsed prices 1h40m.
        /// </summary>
        public decimal RemainingLimitCost
        {
            get
            {
                if (!TimeLimit.HasValue)
                {
                    return decimal.Zero;
                }
                
                var spendTicks = Intervals.Sum(t => t.ElapsedTime.Ticks);
                TimeSpan remainingTime = TimeSpan.FromTicks(TimeLimit.Value.Ticks - spendTicks);
                
                return PredictCostFromNowToTime(remainingTime);
            }
        }

        /// <summary>
        /// The current interval's modification, or null when there is no interval.
        /// </summary>
        public ITariffModification Modification => CurrentInterval?.TariffModification;

        public IEnumerable<IOrderServiceItemIntervalData> Intervals => _intervals;

        public TimeSpan? TimeLimit { get; private set; }

        public IRateSchedule RateSchedule { get; }

        /// <summary>
        /// An unstarted placeholder wins over any started interval. Otherwise this is the interval
        /// with the latest StartedAt, or null when there are none.
        /// </summary>
        public IOrderServiceItemIntervalData CurrentInterval
        {
            get
            {
                IOrderServiceItemIntervalData nullEnded = Intervals.FirstOrDefault(f => f.StartedAt == DateTime.MinValue);
                if (nullEnded != null)
                {
                    return nullEnded;
                }

                return Intervals.OrderByDescending(f => f.StartedAt).FirstOrDefault();
            }
        }
        
        /// <summary>
        /// Taken only by ObserveSchedule, UpdateIntervals and RefreshItems.
        /// </summary>
        object _lock = new object();

        /// <summary>
        /// Throws on a null schedule, and a null interval list means none. Each given interval goes
        /// through AddIntervalInner so it gets this manager's clock, and Id is a fresh GUID for
        /// every instance.
        /// </summary>
        public ServiceScheduleManager(IRateSchedule rateSchedule, 
            bool isStarted, 
            TimeSpan? timeLimit, 
            IEnumerable<IOrderServiceItemIntervalData> intervals, 
            IScheduleDateTime scheduleDateTime = null)
        {
            if (rateSchedule == null)
            {
                throw new ArgumentNullException(nameof(rateSchedule));
            }

            RateSchedule = rateSchedule;

            TimeLimit = timeLimit;

            _scheduleDateTime = scheduleDateTime;
            if (_scheduleDateTime == null)
            {
                _scheduleDateTime = new ScheduleDateTime();
            }

            if (intervals == null)
            {
                intervals = new List<IOrderServiceItemIntervalData>();
            }

            _intervals = new ObservableCollection<IOrderServiceItemIntervalData>();
            foreach (IOrderServiceItemIntervalData interval in intervals)
            {
                AddIntervalInner(interval);
            }

            IsStarted = isStarted;

            _filter = new RateScheduleFilter(rateSchedule.RateScheduleItems, _scheduleDateTime);
            
            Id = Guid.NewGuid().ToString();
        }
        
        /// <summary>
        /// Handles three cases. With no interval, one is created starting now, since IsStarted is
        /// already true. An unstarted placeholder gets now as its start. A closed current interval
        /// is followed by a new one.
        /// </summary>
        public void StartInterval()
        {
            IsStarted = true;
            if (CurrentInterval == null)
            {
                CreateNewIntervalByCurrentTime(Modification);
            }
            if (CurrentInterval.StartedAt == DateTime.MinValue)
            {
                CurrentInterval.StartedAt = _scheduleDateTime.Now;
            }
            if (CurrentInterval.StartedAt != DateTime.MinValue && CurrentInterval.EndedAt.HasValue)
            {
                CreateNewIntervalByCurrentTime(Modification);
            }
        }

        /// <summary>
        /// Returns NeedStop once the limit is used up. Otherwise it keeps an open interval current
        /// and splits it wherever the tariff changes.
        /// </summary>
        public ObserveResult ObserveSchedule()
        {
            lock (_lock)
            {
                if (CurrentInterval == null)
                {
                    CreateNewIntervalByCurrentTime(Modification);
                }

                // On reaching the limit, the open interval is closed at ExpectedClosedAt rather
                // than at now, so its end falls where the limit ran out.
                if (TimeLimit != null && Intervals.Sum(t => t.ElapsedTime.TotalMinutes) >= TimeLimit.Value.TotalMinutes)
                {
                    if (!CurrentInterval.EndedAt.HasValue)
                    {
                        CurrentInterval.EndedAt = ExpectedClosedAt;
                    }

                    return new ObserveResult {NeedStop = true};
                }
                
                // A closed current interval is replaced only while running; when stopped, the
                // method returns with no change.
                if (CurrentInterval.EndedAt.HasValue)
                {
                    if (!IsStarted)
                    {
                        return ObserveResult.Default;
                    }
                    CreateNewIntervalByCurrentTime(Modification);
                }

                // An unstarted placeholder has no time to split.
                if (CurrentInterval.StartedAt == DateTime.MinValue)
                {
                    return ObserveResult.Default;
                }


                DateTime lastStartedAt = CurrentInterval.StartedAt;
                // The hour walk runs only when the hour of day of the current start differs from
                // now's hour.
                if (lastStartedAt.Hour != _scheduleDateTime.Now.Hour)
                {
                    // Steps one hour at a time from the current start. For example, with a 10:25
                    // start on tariff A, now 12:10, and tariff B from 12:00: the 11-12 hour is A,
                    // so nothing changes; the 12-13 hour is B, so the interval closes at 12:00 and
                    // a B interval opens. The loop then stops because 13:00 is after now.
                    while (_scheduleDateTime.Now >= lastStartedAt.Date.AddHours(lastStartedAt.Hour + 1))
                    {
                        lastStartedAt = lastStartedAt.AddHours(1);
                        TimeSpan from = new TimeSpan(lastStartedAt.Hour, 0, 0);
                        // At hour 23 the end hour wraps to 0, which the filter matches against
                        // items ending at hour 0.
                        TimeSpan to = new TimeSpan(lastStartedAt.AddHours(1).Hour, 0, 0);
                        RateScheduleFilterResult rateSchedule = _filter.WithInterval(from, to).GetOrDefault(lastStartedAt.DayOfWeek);
                        // CurrentInterval is re-read on each pass, so after a split the comparison
                        // uses the new interval's tariff.
                        if (CurrentInterval.TariffId != rateSchedule.TariffId)
                        {
                            DateTime endedAt = new DateTime(lastStartedAt.Year, lastStartedAt.Month, lastStartedAt.Day, lastStartedAt.Hour, 0, 0);
                            CurrentInterval.EndedAt = endedAt;

                            // The split-off interval starts on the hour, with Id 0 and no tariff
                            // modification.
                            CustomOrderServiceItemIntervalData newInterval =
                                new CustomOrderServiceItemIntervalData(0, endedAt, null,
                                    rateSchedule.Price, rateSchedule.TariffTitle, rateSchedule.TariffId, RateSchedule.TimingStep, null);
                            AddIntervalInner(newInterval);
                        }

                    }
                }
            }

            return ObserveResult.Default;
        }

        /// <summary>
        /// Uses the tariff of the current hour and day, and keeps the given modification only when
        /// it belongs to that tariff. A stopped manager gets an unstarted placeholder with
        /// StartedAt DateTime.MinValue.
        /// </summary>
        private void CreateNewIntervalByCurrentTime(ITariffModification tariffModification = null)
        {
            RateScheduleFilterResult rateSchedule = GetRateScheduleWithCurrentInteval(_scheduleDateTime.Now);
            ITariffModification realyTariffModification = rateSchedule.TariffId == tariffModification?.TariffId ? tariffModification : null;

            CustomOrderServiceItemIntervalData customOrderServiceItemIntervalData = new CustomOrderServiceItemIntervalData(0, 
                IsStarted ? _scheduleDateTime.Now : DateTime.MinValue, null,
                rateSchedule.Price, rateSchedule.TariffTitle, rateSchedule.TariffId, RateSchedule.TimingStep, realyTariffModification);
            AddIntervalInner(customOrderServiceItemIntervalData);
        }

        /// <summary>
        /// Only the day comes from date; the hour range always comes from the clock's now.
        /// </summary>
        private RateScheduleFilterResult GetRateScheduleWithCurrentInteval(DateTime date)
        {
            return _filter
                .WithCurrentInterval()
                .GetOrDefault(date.DayOfWeek);
        }

        /// <summary>
        /// Returns the intervals with Id 0, the Id given to each interval this class creates.
        /// </summary>
        public IEnumerable<IOrderServiceItemIntervalData> GetNewIntervals()
        {
            return _intervals.Where(t => t.Id == 0);
        }

        /// <summary>
        /// Observes first so pending hour splits or a limit close happen before the stop; an
        /// interval already closed there keeps its end.
        /// </summary>
        public void StopWithObserve(DateTime dateTime)
        {
            ObserveSchedule();

            if (!CurrentInterval.EndedAt.HasValue)
            {
                CurrentInterval.EndedAt = dateTime;
            }

            IsStarted = false;
        }

        public void SetTimeLimit(TimeSpan timeLimit)
        {
            // The minimum duration is checked only while the old limit is not used up; the new
            // limit may never be below the time already elapsed.
            if (!TimeLimitEnded())
            {
                if (RateSchedule.MinimumDuration.HasValue && (timeLimit < RateSchedule.MinimumDuration.GetValueOrDefault()))
                {
                    throw new TimeLimitMinimumDurationException();
                }
            }

            // Both checks run before anything changes, so a rejected limit leaves the old limit
            // and the intervals as they were.
            if (timeLimit.Ticks < Intervals.Sum(t => t.ElapsedTime.Ticks))
            {
                throw new TimeLimitException("Установленное время меньше итогового пройденного времени");
            }
            
            // Makes sure an open interval exists for the new limit to run in.
            if (CurrentInterval == null || CurrentInterval.EndedAt != null)
            {
                CreateNewIntervalByCurrentTime(Modification);
            }
            TimeLimit = timeLimit;
        }

        /// <summary>
        /// For example, with a 2h limit, 1h30 in closed intervals, and an open interval started at
        /// 14:00, 30 minutes are left, so the result is 14:30.
        /// </summary>
        private DateTime? CalculateExpectedClosedDate(TimeSpan timeLimit)
        {
            if (timeLimit == TimeSpan.Zero)
            {
                return null;
            }

            TimeSpan totalElapsedFromEnded = TimeSpan.FromTicks(Intervals.Where(t => t.EndedAt.HasValue).Sum(t => t.ElapsedTime.Ticks));
            TimeSpan timeLeft = timeLimit - totalElapsedFromEnded;

            // With no started interval, the remaining time counts from now. This branch comes
            // before the negative check, so it never throws.
            if (CurrentInterval == null || CurrentInterval.StartedAt == DateTime.MinValue)
            {
                return _scheduleDateTime.Now.AddMinutes(timeLeft.TotalMinutes);
            }

            if (timeLeft < TimeSpan.Zero)
            {
                throw new ArgumentException("Timelimit меньше чем пройденное законченное время");
            }

            // When the closed intervals exactly fill the limit and the current one is closed, its
            // end is the answer.
            if (totalElapsedFromEnded == timeLimit && CurrentInterval.EndedAt != null)
            {
                return CurrentInterval.EndedAt;
            }
            
            if (CurrentInterval.EndedAt == null)
            {
                return CurrentInterval.StartedAt.AddMinutes(timeLeft.TotalMinutes);
            }
            // Reached when the current interval is closed and the closed time differs from the
            // limit.
            throw new ArgumentException($"Невозможно посчитать время окончания timilit так как не существует текущего интервала CurrentInterval={CurrentInterval.Id}");


        }

        /// <summary>
        /// Prices the span from now: first the rest of the current hour by the minute, then each
        /// later hour at its own scheduled tariff. A modification's price is added only in hours of
        /// its tariff.
        /// </summary>
        private decimal PredictCostFromNowToTime(TimeSpan time)
        {
            DateTime date = _scheduleDateTime.Now;
            int leftMinute = 60 - date.Minute;

            RateScheduleFilterResult rateSchedule = _filter.WithCurrentInterval().GetOrDefault(date.DayOfWeek);

            decimal tariffModifictionPrice = Modification == null || Modification.TariffId != rateSchedule.TariffId ? 0 : Modification.Price;
            decimal currentTotalHourCost = rateSchedule.Price + tariffModifictionPrice;

            decimal timeMinutes = leftMinute;

            // A span shorter than the rest of this hour is prorated by the minute, with no
            // rounding to TimingStep.
            if (time.TotalMinutes < leftMinute)
            {
                timeMinutes = (decimal)time.TotalMinutes;
                decimal costOnLeftMinute = timeMinutes * currentTotalHourCost / 60;
                return costOnLeftMinute;

            }
            else
            {
                // For example, at 10:40, 90 minutes at 60 per hour with a 15 minute TimingStep: 20
                // minutes cost 20, the 11-12 hour adds a full 60, and the last 10 minutes in 12-13
                // round up to 15 and add 15, for a total of 95.
                DateTime gapDate = date.AddMinutes(leftMinute);
                decimal costOnLeftMinute = timeMinutes * currentTotalHourCost / 60;
                time = time.Subtract(TimeSpan.FromMinutes(leftMinute));

                while (time > TimeSpan.Zero)
                {
                    gapDate = gapDate.AddHours(1);
                    // gapDate is advanced first, so each pass prices the hour that ends at
                    // gapDate.
                    TimeSpan from = new TimeSpan(gapDate.AddHours(-1).Hour, 0, 0);
                    TimeSpan to = new TimeSpan(gapDate.Hour, 0, 0);
                    RateScheduleFilterResult gapRateSchedule = _filter.WithInterval(from, to).GetOrDefault(gapDate.AddHours(-1).DayOfWeek);

                    tariffModifictionPrice = Modification == null || Modification.TariffId != gapRateSchedule.TariffId ? 0 : Modification.Price;
                    currentTotalHourCost = gapRateSchedule.Price + tariffModifictionPrice;

                    // Exactly one hour left goes to the rounding branch, not the full-hour branch.
                    if (time > TimeSpan.FromHours(1))
                    {
                        costOnLeftMinute += currentTotalHourCost;
                        time = time.Subtract(TimeSpan.FromHours(1));
                    }
                    else
                    {
                        // Rounds the last part up to a whole number of timing steps; for example,
                        // 10 minutes with a 15 minute step bills as 15.
                        decimal minutes = (decimal) (Math.Ceiling(time.TotalMinutes / RateSchedule.TimingStep.TotalMinutes) * RateSchedule.TimingStep.TotalMinutes);
                        costOnLeftMinute += minutes * currentTotalHourCost / 60;
                        time = TimeSpan.Zero;
                    }
                }

                return costOnLeftMinute;
            }
        }

        /// <summary>
        /// The argument's Id is read once an interval exists, so it must not be null then.
        /// </summary>
        public void AddModification(ITariffModification tariffModification)
        {
            if (CurrentInterval == null)
            {
                // The modification is attached only if it belongs to the current hour's tariff.
                CreateNewIntervalByCurrentTime(tariffModification);
                return;
            }

            if (CurrentInterval.TariffModification?.Id == tariffModification.Id)
            {
                return;
            }

            if (CurrentInterval.StartedAt == DateTime.MinValue)
            {
                CurrentInterval.AddOrUpdateModification(tariffModification);
                return;
            }

            // A started interval is closed now if still open, and the new interval carries the
            // modification.
            if (CurrentInterval.EndedAt == null || CurrentInterval.EndedAt == DateTime.MinValue)
            {
                CurrentInterval.EndedAt = _scheduleDateTime.Now;
            }

            CreateNewIntervalByCurrentTime(tariffModification);
        }

        /// <summary>
        /// Builds its own filter over the given items with the default clock and looks up the hour
        /// that contains dateTime. With no matching slot, it returns 0 and a null title.
        /// </summary>
        public static (int tariffId, string tariffTitle) GetTariffByTime(DateTime dateTime, IEnumerable<IRateScheduleItem> rateScheduleItems)
        {
            RateScheduleFilter _filter = new RateScheduleFilter(rateScheduleItems);
            TimeSpan from = new TimeSpan(dateTime.Hour, 0, 0);
            TimeSpan to = new TimeSpan(dateTime.AddHours(1).Hour, 0, 0);
            RateScheduleFilterResult rateSchedule = _filter.WithInterval(from, to).GetOrDefault(dateTime.DayOfWeek);

            return (rateSchedule.TariffId, rateSchedule.TariffTitle);
        }

        /// <summary>
        /// Allowed only with no current interval or a closed one; a placeholder created here has no
        /// end, so it blocks this call.
        /// </summary>
        public void AddInterval(IOrderServiceItemIntervalData orderServiceItemIntervalData)
        {
            if (CurrentInterval != null)
            {
                if (!CurrentInterval.EndedAt.HasValue)
                {
                    throw new ArgumentException("CurrentInterval is active");
                }
            }

            AddIntervalInner(orderServiceItemIntervalData);
        }

        /// <summary>
        /// Each Id must exist, or ArgumentException is thrown after earlier items have already been
        /// applied. A differing modification, null included, replaces the old one and is followed
        /// by Notify. A canceled interval is then removed.
        /// </summary>
        public void UpdateIntervals(IEnumerable<IUpdatingInterval> updatingIntervals)
        {
            lock (_lock)
            {
                foreach (var item in updatingIntervals)
                {
                    var existItem = Intervals.FirstOrDefault(f => f.Id == item.Id);
                    if (existItem == null)
                    {
                        throw new ArgumentException($"Interval is null {item.Id}");
                    }

                    if (existItem.TariffModification?.Id != item.TariffModification?.Id)
                    {
                        existItem.AddOrUpdateModification(item.TariffModification);
                        existItem.Notify();
                    }

                    if (item.IsCanceled)
                    {
                        _intervals.Remove(existItem);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces every interval, so intervals with Id 0 that are missing from the new list are
        /// lost.
        /// </summary>
        public void RefreshItems(IEnumerable<IOrderServiceItemIntervalData> orderServiceItemIntervalDatas)
        {
            lock (_lock)
            {
                _intervals.Clear();

                foreach (var orderServiceItemIntervalData in orderServiceItemIntervalDatas)
                {
                    AddIntervalInner(orderServiceItemIntervalData);
                }
            }
        }

        /// <summary>
        /// Hands each interval this manager's clock.
        /// </summary>
        private void AddIntervalInner(IOrderServiceItemIntervalData orderServiceItemIntervalData)
        {
            _intervals.Add(orderServiceItemIntervalData);
            orderServiceItemIntervalData.SetDateTime(_scheduleDateTime);
        }

        /// <summary>
        /// Closed intervals are priced by exact minutes at their price plus any modification price.
        /// If the minimum duration is not yet reached, the rest of it beyond closed time is
        /// predicted from now and returned. Otherwise the open interval's accrued cost is added,
        /// and the rest of the limit is predicted from now.
        /// </summary>
        private decimal CalculateTimeLimitCost()
        {
            decimal cost = default(decimal);

            TimeSpan endedElapsedTime = TimeSpan.Zero;

            foreach (var interval in Intervals.Where(t=>t.EndedAt.HasValue))
            {
                var tikks = interval.ElapsedTime;
                var totalMinutes = (decimal)(tikks.TotalMinutes);
                decimal tariffModifictionPrice = interval.TariffModification?.Price ?? 0;
                cost += (interval.Price + tariffModifictionPrice) * totalMinutes / 60;

                endedElapsedTime += interval.ElapsedTime;
            }

            TimeSpan elapsedTime = TimeSpan.FromTicks(Intervals.Sum(t => t.ElapsedTime.Ticks));

            // For example, with a 1h minimum, 20 minutes closed and 10 minutes open, 40 minutes
            // are predicted from now, and the open interval's cost is not added separately.
            if (RateSchedule.MinimumDuration != null && RateSchedule.MinimumDuration > elapsedTime)
            {
                TimeSpan tal = RateSchedule.MinimumDuration.Value - endedElapsedTime;
                return cost + (PredictCostFromNowToTime(tal));
            }

            decimal currentPredictCost = default(decimal);
            
            if (CurrentInterval != null)
            {
                if (!CurrentInterval.EndedAt.HasValue)
                {
                    var totalMinutes = (decimal)(CurrentInterval.ElapsedTime.TotalMinutes);
                    decimal tariffModifictionPrice = CurrentInterval.TariffModification?.Price ?? 0;
                    currentPredictCost = (CurrentInterval.Price + tariffModifictionPrice) * totalMinutes / 60;
                }
            }
            
            // Adds closed time and the open interval's time; a fully used limit leaves only the
            // accrued cost.
            TimeSpan elapsedTimeForLimit = GetTotalElapsedTimeForTimeLimit();

            TimeSpan timeLimitRemaining = TimeLimit.Value - elapsedTimeForLimit;
            if (timeLimitRemaining <= TimeSpan.Zero)
            {
                return cost + currentPredictCost;
            }

            decimal remainingPredictCost = PredictCostFromNowToTime(timeLimitRemaining);

            return cost + currentPredictCost + remainingPredictCost;
        }

        private TimeSpan GetTotalElapsedTimeForTimeLimit()
        {
            var spendedTicks = TimeSpan.FromTicks(Intervals.Where(t => t.EndedAt.HasValue).Sum(t => t.ElapsedTime.Ticks));
            if (CurrentInterval == null || CurrentInterval.EndedAt.HasValue)
            {
                return spendedTicks;
            }
            return spendedTicks + CurrentInterval.ElapsedTime;
        }

        /// <summary>
        /// Unlike the time-limit path, closed intervals contribute their own Cost. The open
        /// interval's Cost is added only when no minimum duration is pending.
        /// </summary>
        private decimal CalculateDefaultCost()
        {
            var elapsedTime = TimeSpan.FromTicks(Intervals.Sum(t => t.ElapsedTime.Ticks));
            decimal cost = Intervals.Where(t => t.EndedAt.HasValue).Sum(t => t.Cost); 

            var endedTicks = TimeSpan.FromTicks(Intervals.Where(t => t.EndedAt.HasValue).Sum(t => t.ElapsedTime.Ticks));

            if (RateSchedule.MinimumDuration != null && RateSchedule.MinimumDuration > elapsedTime)
            {
                TimeSpan tal = RateSchedule.MinimumDuration.Value - endedTicks;
                return cost + (PredictCostFromNowToTime(tal));
            }

            if (CurrentInterval == null || CurrentInterval.EndedAt.HasValue)
            {
                return cost;
            }


            return cost + CurrentInterval.Cost;
        }

        /// <summary>
        /// Rounds total elapsed minutes up first: with a 30 minute limit, 29m10s elapsed becomes
        /// 30, so the limit counts as ended. Returns false without a limit.
        /// </summary>
        public bool TimeLimitEnded() => TimeLimit != null ? (int)Math.Ceiling(Intervals.Sum(t => t.ElapsedTime.TotalMinutes)) >= TimeLimit.Value.TotalMinutes : false;
    }
}
