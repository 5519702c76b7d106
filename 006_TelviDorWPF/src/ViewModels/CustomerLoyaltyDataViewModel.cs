/*
 * Looks up a customer's loyalty balance by phone number when the loyalty feature is switched on,
 * and exposes the result and a loading flag to other view models through properties and two
 * events. CalculateEvnovikLoyaltyAsync cancels the previous lookup's token, waits 500 ms as a
 * debounce, calls the API, and applies the answer on the UI dispatcher only if its own token is
 * still live. Assigning the result re-announces the two derived properties and fires
 * EvnovikLoyaltyResultChanged. Changing the loading flag fires EvnovikLoyaltyLoadingStatusChanged
 * with the new value.
 */
using TelviDor.API;
using TelviDor.Shared.DTO.Loyalty;
using TelviDor.WPF.Stores;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace TelviDor.WPF.ViewModels
{
    public class CustomerLoyaltyDataViewModel : ViewModelBase
    {
        #region Fields

        private readonly IServiceProvider _serviceProvider;
        private readonly GlobalApplicationSettingStore _globalApplicationSettingStore;
        /// <summary>
        /// Token source of the latest lookup that passed the phone check; each such call cancels it
        /// and creates a new one.
        /// </summary>
        private CancellationTokenSource _loyaltyCts;

        private GetLoyaltyCustomerDto _evnovikLoyaltyResult;
        private bool _isLoadingLoyalty;

        #endregion

        #region Events

        public event Action EvnovikLoyaltyResultChanged;
        public event Action<bool> EvnovikLoyaltyLoadingStatusChanged;

        #endregion

        #region Properties

        public GetLoyaltyCustomerDto EvnovikLoyaltyResult
        {
            get => _evnovikLoyaltyResult;
            // HasEvnovikLoyalty and EvnovikLoyaltyBalance are computed from this value, so they
            // are re-announced in the change callback together with the event.
            set => SetProperty(ref _evnovikLoyaltyResult, value, () =>
            {
                OnPropertyChanged(nameof(HasEvnovikLoyalty));
                OnPropertyChanged(nameof(EvnovikLoyaltyBalance));
                EvnovikLoyaltyResultChanged?.Invoke();
            });
        }

        /// <summary>
        /// A result with a balance of 0 still counts as having no loyalty.
        /// </summary>
        public bool HasEvnovikLoyalty => EvnovikLoyaltyResult != null && EvnovikLoyaltyResult.Balance > 0;
        public decimal EvnovikLoyaltyBalance => EvnovikLoyaltyResult?.Balance ?? 0m;

        public bool IsLoadingLoyalty
        {
            get => _isLoadingLoyalty;
            set => SetProperty(ref _isLoadingLoyalty, value, () => EvnovikLoyaltyLoadingStatusChanged?.Invoke(value));
        }

        #endregion

        #region Ctor

        public CustomerLoyaltyDataViewModel(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
            _globalApplicationSettingStore = _serviceProvider.GetRequiredService<GlobalApplicationSettingStore>();
        }

        #endregion

        #region Methods

        public async Task CalculateEvnovikLoyaltyAsync(ICompleteOrderViewModel completeOrderViewModel)
        {
            // When the feature is off, the current result and the loading flag are left unchanged.
            if (!_globalApplicationSettingStore.EvnovikLoyaltyEnabled)
                return;

            string phone = completeOrderViewModel.NoramlizerPhoneNumber;

            // A phone of, say, 11 characters clears the result and returns before any earlier
            // lookup is cancelled.
            if (string.IsNullOrWhiteSpace(phone) || phone.Length < 12)
            {
                EvnovikLoyaltyResult = null;
                return;
            }

            _loyaltyCts?.Cancel();
            _loyaltyCts = new CancellationTokenSource();
            // The token is captured locally so that the dispatcher callback checks this call's
            // token and not whichever source the field holds later.
            var token = _loyaltyCts.Token;

            try
            {
                EvnovikLoyaltyResult = null;
                IsLoadingLoyalty = true;

                // If a newer call cancels within these 500 ms, OperationCanceledException is
                // thrown and swallowed below, and no API request is made.
                await Task.Delay(500, _loyaltyCts.Token);

                var apiClient = _serviceProvider.GetRequiredService<IApiClient>();
                // Only the delay observes the token, so a cancellation that arrives after the
                // delay can only stop the result from being applied.
                var result = await apiClient.GetLoyaltyCustomer(phone);

                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (token.IsCancellationRequested)
                        return;
                    if (result.IsSuccess)
                        EvnovikLoyaltyResult = result.Value;
                    else
                        EvnovikLoyaltyResult = null;
                });
            }
            catch (OperationCanceledException)
            {
                // Ignore
            }
            catch (Exception)
            {
                // Any other failure clears the result; the finally block still resets the loading
                // flag.
                EvnovikLoyaltyResult = null;
            }
            finally
            {
                // Runs on every path, including cancellation.
                IsLoadingLoyalty = false;
            }
        }

        public override void Dispose()
        {
            _loyaltyCts?.Cancel();
            _loyaltyCts?.Dispose();
        }

        #endregion
    }
}
