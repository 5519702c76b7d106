/*
 * Looks up a loyalty customer by scanned code or card number in a modal with two views. Input
 * typed or scanned into the focused box is sent on Enter or through LookupCommand, and
 * ExecuteLookup runs inside RunCommand. RunCommand sets IsRunning and serializes calls with a
 * one-slot semaphore. A successful lookup fills the display fields, stores the customer on Param
 * and sets LookupCompleted, which swaps the lookup view for the amount view. Confirm then closes
 * the dialog with Param, while failures clear the input and show an error.
 */
using TelviDor.API;
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO.Loyalty;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Localization;
using TelviDor.WPF.Services.Notification;
using TelviDor.WPF.Stores;
using Prism.Commands;
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TelviDor.WPF.ViewModels
{
    /// <summary>
    /// Carries the found customer out of the dialog; it stays null until a lookup succeeds.
    /// </summary>
    public class EvnovikLoyaltyLookupModalParam
    {
        public GetLoyaltyCustomerDto Customer { get; set; }
    }
    public class EvnovikLoyaltyLookupModal : ItemDialogViewModelBase<EvnovikLoyaltyLookupModalParam>
    {
        private readonly SemaphoreSlim _semaphore = new(1);
        private readonly IDialogNavigationService _dialogNavigationService;
        private readonly IApiClient _apiClient;
        private readonly INotificationService _notificationService;
        private TextBox _qrTextBox;
        private bool _isRunning;
        private string _errorMessage;
        private string _qrCode;
        private string _customerName;
        private string _phoneNumber;
        private decimal _availablePoints;
        private bool _lookupCompleted;
        /// <summary>
        /// Scanning mode is the default; these flags choose which request field receives the
        /// entered code.
        /// </summary>
        private bool _byScanning = true;
        private bool _byCardNumber;

        /// <summary>
        /// Initialized so Param is not null before OnDialogOpen runs.
        /// </summary>
        public EvnovikLoyaltyLookupModalParam Param { get; set; } = new EvnovikLoyaltyLookupModalParam();

        public bool IsRunning
        {
            get => _isRunning;
            set => SetProperty(ref _isRunning, value, () =>
            {
                OnPropertyChanged(nameof(CanCancel));
                OnPropertyChanged(nameof(CanConfirm));
                // LookupCommand observes CanLookup, so raising it here re-evaluates whether the
                // command can execute.
                OnPropertyChanged(nameof(CanLookup));
            });
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        public string QrCode
        {
            get => _qrCode;
            // Also raises CanLookup so the lookup command enables as soon as non-blank text is
            // present.
            set => SetProperty(ref _qrCode, value, () => OnPropertyChanged(nameof(CanLookup)));
        }

        public string CustomerName
        {
            get => _customerName;
            set => SetProperty(ref _customerName, value);
        }

        public string PhoneNumber
        {
            get => _phoneNumber;
            set => SetProperty(ref _phoneNumber, value);
        }

        public decimal AvailablePoints
        {
            get => _availablePoints;
            set => SetProperty(ref _availablePoints, value, () =>
            {
            });
        }

        public bool LookupCompleted
        {
            get => _lookupCompleted;
            // Exactly one of ShowLookupView and ShowAmountView is true at any time.
            set => SetProperty(ref _lookupCompleted, value, () =>
            {
                OnPropertyChanged(nameof(ShowLookupView));
                OnPropertyChanged(nameof(ShowAmountView));
            });
        }

        public bool ByScanning
        {
            get => _byScanning;
            set => SetProperty(ref _byScanning, value);
        }

        public bool ByCardNumber
        {
            get => _byCardNumber;
            set => SetProperty(ref _byCardNumber, value);
        }

        public bool ShowLookupView => !LookupCompleted;
        public bool ShowAmountView => LookupCompleted;

        public override bool CanCancel => !IsRunning;
        /// <summary>
        /// Bindings re-read CanConfirm when IsRunning changes, which happens right after a lookup
        /// finishes.
        /// </summary>
        public override bool CanConfirm => !IsRunning && LookupCompleted;
        public bool CanLookup => !IsRunning && !string.IsNullOrWhiteSpace(QrCode);

        public DelegateCommand<TextBox> ViewLoadedCommand { get; set; }
        public DelegateCommand<KeyEventArgs> QrCodeKeyDownCommand { get; set; }
        public DelegateCommand LookupCommand { get; set; }

        public EvnovikLoyaltyLookupModal(
            ModalNavigationStore modalNavigationStore,
            IDialogNavigationService dialogNavigationService,
            IApiClient apiClient,
            INotificationService notificationService) : base(modalNavigationStore)
        {
            _dialogNavigationService = dialogNavigationService;
            _apiClient = apiClient;
            _notificationService = notificationService;

            ViewLoadedCommand = new DelegateCommand<TextBox>(OnViewLoaded);
            QrCodeKeyDownCommand = new DelegateCommand<KeyEventArgs>(OnQrCodeKeyDown);
            LookupCommand = new DelegateCommand(async () =>
            {
                await ExecuteLookup();
            }).ObservesCanExecute(() => CanLookup);

            // Switches the keyboard input language to US English; if the switch fails, a message
            // box is shown and construction continues.
            if (InputLanguageManager.Current.CurrentInputLanguage.Name != "en-US")
            {
                try
                {
                    InputLanguageManager.Current.CurrentInputLanguage = new CultureInfo("en-US");

                }
                catch (Exception)
                {
                    MessageBox.Show(CommonStrings.KeyboardLanguageSwitchError);
                }
            }
        }

        /// <summary>
        /// Keeps the view's text box and focuses it so scanner input lands there; a null box is
        /// ignored.
        /// </summary>
        private void OnViewLoaded(TextBox textBox)
        {
            _qrTextBox = textBox;
            _qrTextBox?.Focus();
        }

        private void OnQrCodeKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter && CanLookup)
            {
                ExecuteLookup();
            }
        }

        private async Task ExecuteLookup()
        {
            await RunCommand(async () =>
            {
                ErrorMessage = null;
                // Example: with ByScanning true and ByCardNumber false, " ABC " is sent as Id
                // "ABC" and CardNumber null; if both flags are true, the code goes into both
                // fields.
                var enteredCode = QrCode.Trim();

                var scanResult = await ((ILoyaltyLocalApiService)_apiClient).LookupCustomer(new LookupCustomerRequestDto
                {
                    CardNumber = ByCardNumber ? enteredCode : null,
                    Id = ByScanning ? enteredCode : null
                });

                // Both failure cases clear QrCode, which also disables lookup until new input
                // arrives, and leave the dialog on the lookup view.
                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (scanResult is null)
                    {
                        QrCode = string.Empty;
                        ErrorMessage = CommonStrings.SomethingWentWrong;
                        return;
                    }

                    if (!scanResult.IsSuccess)
                    {
                        QrCode = string.Empty;
                        ErrorMessage = Models.ErrorContainer.GetErrorMessage(scanResult.ErrorCode);
                        return;
                    }

                    // CustomerName and PhoneNumber both receive the customer's phone number from
                    // the result.
                    CustomerName = scanResult.Value.CustomerPhoneNumber;
                    AvailablePoints = scanResult.Value.Balance;
                    // ExecuteConfirmCommand checks Param.Customer, and the dialog returns it.
                    Param.Customer = scanResult.Value;
                    LookupCompleted = true;
                    PhoneNumber = scanResult.Value.CustomerPhoneNumber;
                });
            });
        }

        public override async Task ExecuteConfirmCommand()
        {
            // Returns without closing while a lookup is running, before any successful lookup, or
            // when no customer is stored.
            if (!CanConfirm || Param.Customer is null)
            {
                return;
            }

            CloseDialogOnSuccess(Param);
        }

        /// <summary>
        /// IsRunning is raised first so the buttons and lookup disable immediately. Any exception
        /// from the lookup is reported as a generic error notification, and finally clears
        /// IsRunning.
        /// </summary>
        private async Task RunCommand(Func<Task> func)
        {
            IsRunning = true;
            await _semaphore.WaitAsync();
            try
            {
                await func.Invoke();
            }
            catch (Exception)
            {
                _notificationService.ShowNotificationWhenError(CommonStrings.SomethingWentWrong, 5);
            }
            finally
            {
                _semaphore.Release();
                IsRunning = false;
            }
        }

        public override void OnDialogOpen(EvnovikLoyaltyLookupModalParam model)
        {
            // A null model is replaced with an empty parameter so later writes to Param.Customer
            // do not fail.
            Param = model ?? new EvnovikLoyaltyLookupModalParam();
        }
    }
}
