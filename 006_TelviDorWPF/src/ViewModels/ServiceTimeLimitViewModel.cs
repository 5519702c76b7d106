/*
 * Lets the user pick a service time limit in a dialog and returns the choice through a
 * ServiceTimeLimitViewModelParam. OnDialogOpen takes the cart, adds any existing limit onto
 * TimeLimit and keeps the cart for later. Preset buttons then add fixed spans to TimeLimit.
 * Confirming returns the accumulated time of day, while SetCurrentPeriod returns the elapsed time
 * rounded up and sets StopTimeByCurrentTime.
 */
using TelviDor.WPF.Stores;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace TelviDor.WPF.ViewModels
{
    /// <summary>
    /// Carries data both ways: the caller fills Cart when opening the dialog, and the dialog fills
    /// TimeLimitResult and StopTimeByCurrentTime when it closes.
    /// </summary>
    public class ServiceTimeLimitViewModelParam
    {
        public CartStoreBase Cart { get; set; }
        public bool StopTimeByCurrentTime { get; set; }
        public TimeSpan TimeLimitResult { get; set; }
    }

    public class ServiceTimeLimitViewModel : ItemDialogViewModelBase<ServiceTimeLimitViewModelParam>
    {
        public DateTime ElapsedTime { get; set; }

        private DateTime _timeLimit;

        public ICommand SetCurrentPeriodCommand { get; set; }

        public DateTime TimeLimit
        {
            get { return _timeLimit; }
            set { SetProperty(ref _timeLimit, value); }
        }

        public IEnumerable<TimeLimitTime> Times { get; set; }
        private CartStoreBase _cart;

        public ICommand AddTimeCommand { get; set; }

        public ServiceTimeLimitViewModel(Stores.ModalNavigationStore modalNavigationStore) : base(modalNavigationStore)
        {
            SetCurrentPeriodCommand = new DelegateCommand(SetCurrentPeriod);
            // Preset increments offered to the user; each one is passed to AddTimeCommand as its
            // parameter, and Title is only the label text.
            Times = new List<TimeLimitTime>()
            {
                new TimeLimitTime(TimeSpan.FromMinutes(30), "+00:30"),
                new TimeLimitTime(TimeSpan.FromMinutes(60), "+01:00"),
                new TimeLimitTime(TimeSpan.FromMinutes(90), "+01:30"),
                new TimeLimitTime(TimeSpan.FromMinutes(120), "+02:00"),
                new TimeLimitTime(TimeSpan.FromMinutes(150), "+02:30"),
                new TimeLimitTime(TimeSpan.FromMinutes(180), "+03:00"),
            };
            AddTimeCommand = new DelegateCommand<TimeLimitTime>(AddTime);
            // Starting at midnight makes TimeLimit.TimeOfDay equal the total span added so far, so
            // 01:00 plus +00:30 reads back as 01:30.
            TimeLimit = DateTime.Today;
        }

        public override Task ExecuteConfirmCommand()
        {
            // Only the time of day is returned, so a total of 24 hours or more drops the whole
            // days; for example, 23:00 plus +03:00 returns 02:00.
            CloseDialogOnSuccess(new ServiceTimeLimitViewModelParam() { TimeLimitResult = TimeLimit.TimeOfDay });
            return Task.CompletedTask;
        }

        private void AddTime(TimeLimitTime timeLimitTime)
        {
            TimeLimit = TimeLimit.AddTicks(timeLimitTime.Time.Ticks);
        }

        private void SetCurrentPeriod()
        {
            // Depends on _cart having been set by OnDialogOpen. Elapsed minutes are rounded up, so
            // 12.2 minutes gives a 13-minute limit.
            CloseDialogOnSuccess(new ServiceTimeLimitViewModelParam()
            {
                TimeLimitResult = TimeSpan.FromMinutes(Math.Ceiling(_cart.Service.ElapsedTimeSpan.TotalMinutes)),
                StopTimeByCurrentTime = true
            });
        }

        public override void OnDialogOpen(ServiceTimeLimitViewModelParam model)
        {
            if (model.Cart.Service.TimeLimit.HasValue)
            {
                // Adds onto the current TimeLimit rather than replacing it, so the existing limit
                // becomes the base that the presets build on.
                TimeLimit = TimeLimit.AddTicks(model.Cart.Service.TimeLimit.Value.Ticks);
            }
            ElapsedTime = model.Cart.Service.ElapsedTime;
            // ElapsedTime has a plain auto setter, so the change notification has to be raised by
            // hand.
            OnPropertyChanged(nameof(ElapsedTime));
            _cart = model.Cart;
        }
    }

    public class TimeLimitTime
    {
        public TimeLimitTime(TimeSpan time, string title)
        {
            Time = time;
            Title = title;
        }

        public TimeSpan Time { get; set; }
        public string Title { get; set; }
    }
}
