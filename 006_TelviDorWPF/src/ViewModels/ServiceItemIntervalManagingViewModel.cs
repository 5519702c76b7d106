/*
 * Presents one timed service interval for editing in the WPF view, and derives its elapsed time
 * and billed cost from its start, end, tariff price, chosen modification and timing step. The
 * constructor copies the stored interval data and picks the matching modification. Later changes
 * to the times or the modification raise change notifications for the derived values, so bound
 * views refresh. ManagingIntervalParam bundles a set of updating intervals with a cart.
 */
using TelviDor.Shared.DTO;
using TelviDor.WPF.Models;
using TelviDor.WPF.Stores;
using Telvidor.Data.Schedule;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelviDor.WPF.ViewModels
{
    public class ServiceItemIntervalManagingViewModel : ViewModelBase
    {
        public int Id { get; set; }
        private DateTime _startedAt;
        public DateTime StartedAt
        {
            get { return _startedAt; }
            set
            {
                // Cost and the display time are computed from this value, so the callback notifies
                // them too.
                SetProperty(ref _startedAt, value, () =>
                {
                    OnPropertyChanged(nameof(Cost));
                    OnPropertyChanged(nameof(DisplayElapsedTime));
                });
            }
        }

        private DateTime? _endedAt;
        public DateTime? EndedAt
        {
            get 
            { 
                return _endedAt; 
            }
            set
            {
                SetProperty(ref _endedAt, value, () => 
                { 
                    OnPropertyChanged(nameof(Cost));
                    OnPropertyChanged(nameof(DisplayElapsedTime));
                });
            }
        }
        /// <summary>
        /// Puts today's date together with the hours, minutes and seconds of ElapsedTime, which
        /// lets a time-only format show the duration, e.g. 1h 5m 30s shows as 01:05:30.
        /// </summary>
        public DateTime DisplayElapsedTime
        {
            get
            {
                var now = DateTime.Now;
                return new DateTime(now.Year, now.Month, now.Day, 
                    ElapsedTime.Hours, ElapsedTime.Minutes, ElapsedTime.Seconds);
            }
            
        }
        public int TariffId { get; set; }
        public string? TariffTitle { get; set; }
        public Decimal TariffPrice { get; set; }
        /// <summary>
        /// With no modification selected, nothing is added to the tariff price.
        /// </summary>
        public Decimal ModificationCost
        {
            get
            {
                if (SelectedModification is not null)
                    return SelectedModification.Price;
                return Decimal.Zero;
            }
        }

        public IEnumerable<TariffModificationDto> Modifications { get; set; }

        private TariffModificationDto? _selectedModification;
        public TariffModificationDto? SelectedModification
        {
            get { return _selectedModification; }
            set 
            { 
                // Only Cost depends on the modification, so it is the only derived value notified.
                SetProperty(ref _selectedModification, value, 
                    ()=> 
                    {
                        OnPropertyChanged(nameof(Cost));
                    });
            }
        }


        /// <summary>
        /// Charges the combined price once for each started timing step, rounding up. With price
        /// 100, modification 20, 25 minutes elapsed and a 10-minute step, ceil(2.5) = 3 gives 360.
        /// </summary>
        public decimal Cost
        {
            get
            {
                var totalPrice = TariffPrice + ModificationCost;
                var timeCounts = (int)Math.Ceiling(ElapsedTime.TotalMinutes / TimingStep.TotalMinutes);
                return totalPrice * timeCounts;
            }
        }

        public TimeSpan TimingStep { get; set; }

        public TimeSpan ElapsedTime
        {
            get
            {
                // An interval that has not started or has not ended counts as zero time, which
                // makes Cost zero.
                if (StartedAt == DateTime.MinValue || !EndedAt.HasValue)
                    return TimeSpan.Zero;
                return EndedAt.Value - StartedAt;
            }
        }

        public ICredential Credential { get; set; }

        private bool _isCanceled;
        public bool IsCanceled
        {
            get { return _isCanceled; }
            set { SetProperty(ref _isCanceled, value); }
        }

        /// <summary>
        /// Only a finished interval can be canceled.
        /// </summary>
        public bool CanCancel => EndedAt.HasValue;
        public bool CanRestore { get; set; }

        public ServiceItemIntervalManagingViewModel(IOrderServiceItemIntervalData orderServiceItemItervalData,
            string tariffTitle, IEnumerable<TariffModificationDto> modifications, ICredential credential)
        {
            Id = orderServiceItemItervalData.Id;
            StartedAt = orderServiceItemItervalData.StartedAt;
            EndedAt = orderServiceItemItervalData.EndedAt;
            TariffId = orderServiceItemItervalData.TariffId;
            TariffTitle = tariffTitle;
            TariffPrice = orderServiceItemItervalData.Price;
            Modifications = modifications;
            Credential = credential;

            // If the stored data has no modification, or no Id matches, the selection stays null.
            SelectedModification = modifications.FirstOrDefault(f => f.Id == orderServiceItemItervalData.TariffModification?.Id);
            TimingStep = orderServiceItemItervalData.TimingStep;
        }
    }

    public class ManagingIntervalParam
    {
        public IEnumerable<IUpdatingInterval> Intervals { get; set; }
        public CartStoreBase Cart { get; set; }
    }
}
