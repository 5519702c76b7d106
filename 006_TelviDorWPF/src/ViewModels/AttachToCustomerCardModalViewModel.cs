/*
 * Lets the user bind a new loyalty card to a customer's phone from a modal dialog. OnDialogOpen
 * copies the phone, the current card and any scanned card from the parameter object. Confirming
 * with the button or Enter sends the phone and the trimmed new card to the loyalty API inside
 * RunCommand. An unsuccessful or null result becomes ErrorMessage. Success writes the new and
 * previous card numbers back into that same parameter object and closes the dialog with it.
 */
using TelviDor.API;
using TelviDor.API.Interfaces;
using TelviDor.WPF.Localization;
using TelviDor.WPF.Services.Notification;
using TelviDor.WPF.Stores;
using Prism.Commands;
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace TelviDor.WPF.ViewModels
{
    public class AttachToCustomerCardModalViewModel : ItemDialogViewModelBase<AttachToCustomerCardModalViewModelParam>
    {
        /// <summary>
        /// An initial count of one lets only one RunCommand body run at a time; a second call waits
        /// until the first releases.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new(1);
        private readonly INotificationService _notificationService;
        private readonly IApiClient _apiClient;

        private string _phone;
        private string _currentCardNumber;
        private string _newCardNumber;
        private bool _isRunning;
        private string _errorMessage;

        public string Phone
        {
            get => _phone;
            set => SetProperty(ref _phone, value);
        }

        public string CurrentCardNumber
        {
            get => _currentCardNumber;
            set => SetProperty(ref _currentCardNumber, value);
        }

        public string NewCardNumber
        {
            get => _newCardNumber;
            set => SetProperty(ref _newCardNumber, value, () => OnPropertyChanged(nameof(CanConfirm)));
        }

        public bool IsRunning
        {
            get => _isRunning;
            set => SetProperty(ref _isRunning, value, () =>
            {
                OnPropertyChanged(nameof(CanCancel));
                OnPropertyChanged(nameof(CanConfirm));
            });
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        public AttachToCustomerCardModalViewModelParam Param { get; set; }

        public override bool CanCancel => !IsRunning;
        /// <summary>
        /// Whitespace-only input such as "   " keeps confirm disabled; the value is trimmed again
        /// before it is sent.
        /// </summary>
        public override bool CanConfirm => !IsRunning && !string.IsNullOrWhiteSpace(NewCardNumber);

        public DelegateCommand<KeyEventArgs> CardNumberKeyDownCommand { get; set; }

        public AttachToCustomerCardModalViewModel(
            ModalNavigationStore storeBase,
            INotificationService notificationService,
            IApiClient apiClient) : base(storeBase)
        {
            // Switches the keyboard input language to US English when another layout is active; a
            // failed switch is swallowed and the dialog still opens.
            if (InputLanguageManager.Current.CurrentInputLanguage.Name != "en-US")
            {
                try
                {
                    InputLanguageManager.Current.CurrentInputLanguage = new CultureInfo("en-US");
                }
                catch (Exception)
                {
                    // Ignore error
                }
            }

            CardNumberKeyDownCommand = new DelegateCommand<KeyEventArgs>(OnCardNumberKeyDown);

            _notificationService = notificationService;
            _apiClient = apiClient;
        }

        /// <summary>
        /// Enter in the card box acts as confirm only when CanConfirm holds, so the key is ignored
        /// for an empty box or while a request is in flight.
        /// </summary>
        private void OnCardNumberKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter && CanConfirm)
            {
                ExecuteConfirmCommand();
            }
        }

        public override void OnDialogOpen(AttachToCustomerCardModalViewModelParam model)
        {
            Param = model;
            Phone = model.Phone;
            CurrentCardNumber = model.CurrentCardNumber;
            NewCardNumber = model.ScannedCard ?? string.Empty;
        }

        public override async Task ExecuteConfirmCommand()
        {
            await RunCommand(async () =>
            {
                ErrorMessage = null;

                // Example: "  12345 " is sent as "12345". A null value stays null through the
                // null-conditional Trim and is caught by the check below.
                var newCard = NewCardNumber?.Trim();

                if (string.IsNullOrWhiteSpace(newCard))
                {
                    ErrorMessage = "Card number is required";
                    return;
                }

                // The cast throws if the client does not implement the loyalty service; that
                // exception, like any other from the call, is caught in RunCommand and shown as a
                // generic error notification.
                var apiResult = await ((ILoyaltyLocalApiService)_apiClient).BindCardAsync(new BindCardRequestDto
                {
                    Phone = Phone,
                    CardNumber = newCard
                });

                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (apiResult is null)
                    {
                        ErrorMessage = CommonStrings.SomethingWentWrong;
                        return;
                    }

                    if (!apiResult.IsSuccess)
                    {
                        ErrorMessage = Models.ErrorContainer.GetErrorMessage(apiResult.ErrorCode);
                        return;
                    }

                    // The card numbers returned by the server, not the typed text, are stored on
                    // Param before it is handed back.
                    Param.NewCardNumber = apiResult.Value.CardNumber;
                    Param.PreviousCardNumber = apiResult.Value.PreviousCardNumber;
                    CloseDialogOnSuccess(Param);
                });
            });
        }

        /// <summary>
        /// IsRunning is set before waiting on the semaphore so the buttons disable at once; finally
        /// releases the slot and clears IsRunning even when func throws.
        /// </summary>
        private async Task RunCommand(Func<Task> func)
        {
            IsRunning = true;

            await _semaphore.WaitAsync();

            try
            {
                await func();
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
    }

    /// <summary>
    /// Carries input into the dialog and, after success, the server's new and previous card numbers
    /// back out.
    /// </summary>
    public class AttachToCustomerCardModalViewModelParam
    {
        public string Phone { get; set; }
        public string CurrentCardNumber { get; set; }
        public string ScannedCard { get; set; }
        public string NewCardNumber { get; set; }
        public string PreviousCardNumber { get; set; }
    }
}
