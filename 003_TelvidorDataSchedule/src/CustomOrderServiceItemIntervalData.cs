/*
 * Models one timed interval of an order service item and prices it by the minute, raising
 * property-change events so bound views can refresh. Elapsed time runs to EndedAt when set,
 * otherwise to the current time of an IScheduleDateTime clock that is created lazily or supplied
 * through SetDateTime. Cost combines the hourly Price and the modification's price over that
 * elapsed time. Cost and HasEndedAt are computed, so their change events come from the EndedAt
 * setter or from Notify.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace Telvidor.Data.Schedule
{
    public class CustomOrderServiceItemIntervalData : IOrderServiceItemIntervalData, INotifyPropertyChanged
    {
        #region Fields

        private IScheduleDateTime _scheduleDateTime;

        private DateTime _startedAt;

        private DateTime? _endedAt;

        #endregion


        #region Properties

        public IScheduleDateTime ScheduleDateTime
        {
            // Creates a default clock on first access unless SetDateTime supplied one earlier.
            get { return _scheduleDateTime ?? (_scheduleDateTime = new ScheduleDateTime()); }
        }

        public int Id { get; }

        public decimal Price { get; set; }

        public decimal Cost
        {
            get
            {
                var minutes = (decimal) ElapsedTime.TotalMinutes;

                // Rates are per hour and the result rounds up to a multiple of 100: Price 300,
                // ModificationCost 60 and 25 minutes give (7500 + 1500) / 60 = 150, then 1.5,
                // ceiling 2, so 200.
                return Math.Ceiling((Price * minutes + ModificationCost * minutes) / 60 / 100) * 100;
            }
        }

        public int TariffId { get; set; }

        public string Title { get; set; }

        public DateTime StartedAt
        {
            get { return _startedAt; }
            set
            {
                _startedAt = value;
                OnPropertyChanged(nameof(StartedAt));
            }
        }

        public DateTime? EndedAt
        {
            get { return _endedAt; }
            set
            {
                _endedAt = value;
                OnPropertyChanged(nameof(EndedAt));
                OnPropertyChanged(nameof(HasEndedAt));
                OnPropertyChanged(nameof(Cost));
            }
        }

        public bool HasEndedAt
        {
            get { return EndedAt.HasValue; }
        }

        public TimeSpan ElapsedTime
        {
            get
            {
                // An unset start yields zero elapsed time, which makes Cost zero.
                if (StartedAt == DateTime.MinValue)
                    return TimeSpan.Zero;

                var elapsedTime = EndedAt.HasValue
                    ? EndedAt.Value - StartedAt
                    : ScheduleDateTime.Now - StartedAt;

                // Partial minutes round up, so 10.2 minutes counts as 11.
                return TimeSpan.FromMinutes(Math.Ceiling(elapsedTime.TotalMinutes));
            }
        }
        
        public TimeSpan TimingStep { get; set; }

        public ITariffModification TariffModification { get; set; }
        
        public decimal ModificationCost
        {
            get
            {
                if (TariffModification == null)
                    return decimal.Zero;

                return TariffModification.Price;
            }
        }

        #endregion


        #region .ctor

        public CustomOrderServiceItemIntervalData(int id, DateTime startedAt, DateTime? endedAt, decimal price,
            string title, int tariffId, TimeSpan timingStep, ITariffModification tariffModification = null)
        {
            StartedAt = startedAt;
            EndedAt = endedAt;
            Price = price;
            Title = title;
            TariffId = tariffId;
            Id = id;
            TimingStep = timingStep;
            TariffModification = tariffModification;
        }

        #endregion


        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion


        #region Methods

        /// <summary>
        /// Only TariffModification is announced here; listeners see the changed Cost after Notify.
        /// </summary>
        public void AddOrUpdateModification(ITariffModification tariffModification)
        {
            TariffModification = tariffModification;
            OnPropertyChanged(nameof(TariffModification));
        }

        /// <summary>
        /// While the interval is open, Cost grows with the clock but raises no event by itself, so
        /// listeners see the running cost only when this is called.
        /// </summary>
        public void Notify()
        {
            OnPropertyChanged(nameof(Cost));
            OnPropertyChanged(nameof(HasEndedAt));
        }

        private void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// Swaps the clock that open intervals measure against; passing null makes the next
        /// ScheduleDateTime access create a default one.
        /// </summary>
        public void SetDateTime(IScheduleDateTime scheduleDateTime)
        {
            _scheduleDateTime = scheduleDateTime;
        }

        #endregion
    }
}
