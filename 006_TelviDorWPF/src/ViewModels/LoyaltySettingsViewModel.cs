/*
 * Shows the loyalty-program configuration held by the server on a settings page. The constructor
 * starts a background load through GetLoyaltySettings, and SyncCommand runs the same flow through
 * SyncLoyaltySettings. Each flow sets IsLoading, and a null response becomes an error
 * notification. Otherwise it maps the scalar settings and order types on the UI dispatcher,
 * rebuilds the payment-method and exclusion lists, and shows a success notification. PageId and
 * PageTitle identify the page for ISettingNavigationViewModel.
 */
using TelviDor.API;
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Extenstions;
using TelviDor.Shared.Responses;
using TelviDor.WPF.Services.Notification;
using Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.ViewModels
{
    public class LoyaltySettingsViewModel : ViewModelBase, ISettingNavigationViewModel
    {
        #region Fields

        private readonly IApiClient _apiClient;

        private readonly INotificationService _notificationService;

        private bool _isLoading;
        private bool _isEnabled;
        private decimal _earnPercent;
        private bool _earnUnlim;
        /// <summary>
        /// The nullable daily limits are copied from the server DTO as they are, so a null value
        /// reaches the view.
        /// </summary>
        private decimal? _earnDailyMaxAmount;
        private int? _earnDailyMaxChecks;
        private decimal _minOrderAmountForEarn;
        private bool _redeemUnlim;
        private decimal? _redeemDailyMaxAmount;
        private int? _redeemDailyMaxChecks;
        private decimal _maxRedeemPercentPerOrder;
        private decimal _minOrderAmountForRedeem;
        private string _lastSyncTime;

        #endregion

        #region Properties

        /// <summary>
        /// Fixed identifier returned as the page id.
        /// </summary>
        public string PageId => "8E3F5A2B-C4D7-4E8F-9A1B-2C3D4E5F6A7B";

        public string PageTitle => "Loyalty Settings";

        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        public decimal EarnPercent
        {
            get => _earnPercent;
            set => SetProperty(ref _earnPercent, value);
        }

        public bool EarnUnlim
        {
            get => _earnUnlim;
            set => SetProperty(ref _earnUnlim, value);
        }

        public decimal? EarnDailyMaxAmount
        {
            get => _earnDailyMaxAmount;
            set => SetProperty(ref _earnDailyMaxAmount, value);
        }

        public int? EarnDailyMaxChecks
        {
            get => _earnDailyMaxChecks;
            set => SetProperty(ref _earnDailyMaxChecks, value);
        }

        public decimal MinOrderAmountForEarn
        {
            get => _minOrderAmountForEarn;
            set => SetProperty(ref _minOrderAmountForEarn, value);
        }

        public bool RedeemUnlim
        {
            get => _redeemUnlim;
            set => SetProperty(ref _redeemUnlim, value);
        }

        public decimal? RedeemDailyMaxAmount
        {
            get => _redeemDailyMaxAmount;
            set => SetProperty(ref _redeemDailyMaxAmount, value);
        }

        public int? RedeemDailyMaxChecks
        {
            get => _redeemDailyMaxChecks;
            set => SetProperty(ref _redeemDailyMaxChecks, value);
        }

        public decimal MaxRedeemPercentPerOrder
        {
            get => _maxRedeemPercentPerOrder;
            set => SetProperty(ref _maxRedeemPercentPerOrder, value);
        }

        public decimal MinOrderAmountForRedeem
        {
            get => _minOrderAmountForRedeem;
            set => SetProperty(ref _minOrderAmountForRedeem, value);
        }

        public string LastSyncTime
        {
            get => _lastSyncTime;
            set => SetProperty(ref _lastSyncTime, value);
        }

        /// <summary>
        /// Order types are kept as display strings from FromOrderTypeToString, while the other
        /// three lists hold id/title pairs.
        /// </summary>
        public ObservableCollection<string> AllowedOrderTypes { get; set; } = new ObservableCollection<string>();
        public ObservableCollection<LoyaltyItemDisplay> AllowedPaymentMethods { get; set; } = new ObservableCollection<LoyaltyItemDisplay>();
        public ObservableCollection<LoyaltyItemDisplay> ExcludedCategories { get; set; } = new ObservableCollection<LoyaltyItemDisplay>();
        public ObservableCollection<LoyaltyItemDisplay> ExcludedProducts { get; set; } = new ObservableCollection<LoyaltyItemDisplay>();
        #endregion

        #region Commands

        public DelegateCommand SyncCommand { get; }
        #endregion

        #region Ctor

        public LoyaltySettingsViewModel(IApiClient apiClient, INotificationService notificationService)
        {
            _apiClient = apiClient;
            _notificationService = notificationService;

            SyncCommand = new DelegateCommand(async () => await SyncDataAsync());

            // The load is started on a thread-pool thread and not awaited, so the constructor
            // returns at once; LoadDataAsync catches its own exceptions, and collection changes
            // are marshalled through the dispatcher.
            Task.Run(async () => await LoadDataAsync());
        }

        #endregion

        #region Methods

        private async Task LoadDataAsync()
        {
            try
            {
                IsLoading = true;

                var settings = await _apiClient.GetLoyaltySettings();

                // A null response shows an error and returns; the finally block still clears
                // IsLoading.
                if (settings == null)
                {
                    _notificationService.ShowNotificationWhenError("Failed to load loyalty settings");
                    return;
                }

                // Invoke blocks until the mapping has finished on the UI thread, so the lists are
                // filled afterwards in a fixed order.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    MapSettingsToViewModel(settings);

                    // The sync time is only updated when Setting is present; otherwise the earlier
                    // text stays.
                    if (settings.Setting != null)
                        LastSyncTime = settings.Setting.LastSyncedAt.ToString("yyyy-MM-dd HH:mm:ss");
                });

                // Despite its name, this call is synchronous and does its own dispatching.
                LoadRelatedDataAsync(settings);

                _notificationService.ShowNotificationWhenSuccess("Loyalty settings loaded");
            }
            catch (Exception ex)
            {
                _notificationService.ShowNotificationWhenError($"Error: {ex.Message}");
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Mirrors LoadDataAsync, but asks the server to sync first and reports with its own
        /// messages.
        /// </summary>
        private async Task SyncDataAsync()
        {
            try
            {
                IsLoading = true;

                var settings = await _apiClient.SyncLoyaltySettings();

                if (settings == null)
                {
                    _notificationService.ShowNotificationWhenError("Failed to sync loyalty settings");
                    return;
                }

                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    MapSettingsToViewModel(settings);
                    if (settings.Setting != null)
                        LastSyncTime = settings.Setting.LastSyncedAt.ToString("yyyy-MM-dd HH:mm:ss");
                });

                LoadRelatedDataAsync(settings);

                _notificationService.ShowNotificationWhenSuccess("Loyalty settings synced from server");
            }
            catch (Exception ex)
            {
                _notificationService.ShowNotificationWhenError($"Sync error: {ex.Message}");
            }
            finally
            {
                IsLoading = false;
            }
        }

        private void MapSettingsToViewModel(LoyaltySettingsDto settings)
        {
            // When Setting is null, the scalar properties keep their previous values, yet the
            // order types are still replaced below.
            if (settings.Setting != null)
            {
                IsEnabled = settings.Setting.IsEnabled;
                EarnPercent = settings.Setting.EarnPercent;
                EarnUnlim = settings.Setting.EarnUnlim;
                EarnDailyMaxAmount = settings.Setting.EarnDailyMaxAmount;
                EarnDailyMaxChecks = settings.Setting.EarnDailyMaxChecks;
                MinOrderAmountForEarn = settings.Setting.MinOrderAmountForEarn;
                RedeemUnlim = settings.Setting.RedeemUnlim;
                RedeemDailyMaxAmount = settings.Setting.RedeemDailyMaxAmount;
                RedeemDailyMaxChecks = settings.Setting.RedeemDailyMaxChecks;
                MaxRedeemPercentPerOrder = settings.Setting.MaxRedeemPercentPerOrder;
                MinOrderAmountForRedeem = settings.Setting.MinOrderAmountForRedeem;
            }

            AllowedOrderTypes.Clear();

            // If the list is null, the exception leaves Dispatcher.Invoke and is reported by the
            // caller's catch as an error notification.
            foreach (var orderType in settings.AllowedOrderTypes)
                AllowedOrderTypes.Add(orderType.FromOrderTypeToString());
        }


        /// <summary>
        /// Clears all three collections and then refills them from the DTO in one dispatcher call,
        /// so a repeat load or sync never appends duplicates.
        /// </summary>
        private void LoadRelatedDataAsync(LoyaltySettingsDto settings)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                AllowedPaymentMethods.Clear();
                ExcludedCategories.Clear();
                ExcludedProducts.Clear();

                foreach (var pm in settings.AllowedPaymentMethodGuidIds)
                    AllowedPaymentMethods.Add(new LoyaltyItemDisplay { Id = pm.Id, Title = pm.Title });

                foreach (var cat in settings.ExcludedCategories)
                    ExcludedCategories.Add(new LoyaltyItemDisplay { Id = cat.Id, Title = cat.Title });

                foreach (var prod in settings.ExcludedProducts)
                    ExcludedProducts.Add(new LoyaltyItemDisplay { Id = prod.Id, Title = prod.Title });
            });
        }

        #endregion
    }

    /// <summary>
    /// Id/title pair shown in the payment-method and exclusion lists.
    /// </summary>
    public class LoyaltyItemDisplay
    {
        public int Id { get; set; }
        public string Title { get; set; }
    }
}
