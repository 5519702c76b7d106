/*
 * Drives a customer-picking dialog with two modes: searching existing customers by text, or
 * entering a new customer's name and phone. Each change to SearchQuery starts a search that
 * cancels the previous one, waits 300 ms, and refills Customers on the UI dispatcher.
 * IsCreatingNew switches the visible view and the title. Text fields are edited through a keyboard
 * dialog keyed by "phone", "name" or "search". Picking an existing customer, or saving a new one
 * after a phone-uniqueness check, stores it in Param.SelectedCustomer and closes the dialog with
 * Param.
 */
using TelviDor.API;
using TelviDor.Domain.Entities;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Localization;
using TelviDor.WPF.Services;
using TelviDor.WPF.Services.Notification;
using TelviDor.WPF.Stores;
using Microsoft.Extensions.DependencyInjection;
using Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace TelviDor.WPF.ViewModels
{
    public class CustomerSelectionModalViewModel : ItemDialogViewModelBase<CustomerSelectionModalParam>
    {
        #region Fields

        private readonly IDialogNavigationService _dialogNavigationService;
        private readonly IApiClient _apiClient;
        private readonly INotificationService _notificationService;

        /// <summary>
        /// Cancellation source of the most recent search; each search cancels and replaces it.
        /// </summary>
        private CancellationTokenSource _searchCts;

        private string _searchQuery;
        private bool _isLoading;
        private bool _isCreatingNew;
        private string _newCustomerFio;
        private string _newCustomerPhone;
        private string _phoneError;

        #endregion

        #region Properties

        /// <summary>
        /// Replaced in OnDialogOpen and handed back through CloseDialogOnSuccess with the chosen
        /// customer.
        /// </summary>
        public CustomerSelectionModalParam Param { get; set; } = new CustomerSelectionModalParam();

        public ObservableCollection<Customer> Customers { get; set; } = new ObservableCollection<Customer>();

        public string SearchQuery
        {
            get => _searchQuery;
            // The async callback is not awaited by the setter, so fast typing can start
            // overlapping searches; _searchCts is what keeps only the latest one applying its
            // results after the delay.
            set => SetProperty(ref _searchQuery, value, async () => await SearchCustomersAsync());
        }

        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        public bool IsCreatingNew
        {
            get => _isCreatingNew;
            set => SetProperty(ref _isCreatingNew, value, () =>
            {
                OnPropertyChanged(nameof(ShowSearchView));
                OnPropertyChanged(nameof(ShowCreateView));
                // The dialog title follows the mode: the create text while creating, the search
                // text otherwise.
                Title = _isCreatingNew ? OrderStrings.CustomerSelectionModalView_CreateNewCustomer : OrderStrings.CustomerSelectionModalView_SearchCustomer;
            });
        }

        public bool ShowSearchView => !IsCreatingNew;
        public bool ShowCreateView => IsCreatingNew;

        public string NewCustomerFio
        {
            get => _newCustomerFio;
            // CanSaveNewCustomer is re-announced so that the save command, which observes it,
            // re-evaluates whether it can execute.
            set => SetProperty(ref _newCustomerFio, value, () => OnPropertyChanged(nameof(CanSaveNewCustomer)));
        }

        public string NewCustomerPhone
        {
            get => _newCustomerPhone;
            set => SetProperty(ref _newCustomerPhone, value, () => OnPropertyChanged(nameof(CanSaveNewCustomer)));
        }

        public string PhoneError
        {
            get => _phoneError;
            set => SetProperty(ref _phoneError, value);
        }

        /// <summary>
        /// The length check applies to the raw text before normalization, so spaces and hyphens
        /// count: "12 345 67" passes with 9 characters.
        /// </summary>
        public bool CanSaveNewCustomer =>
            !string.IsNullOrWhiteSpace(NewCustomerFio) &&
            !string.IsNullOrWhiteSpace(NewCustomerPhone) &&
            NewCustomerPhone.Length >= 9;

        #endregion

        #region Commands

        public DelegateCommand<string> OpenKeyboardCommand { get; }

        public DelegateCommand ShowCreateNewCommand { get; }
        public DelegateCommand CancelCreateCommand { get; }
        public DelegateCommand SaveNewCustomerCommand { get; }

        public DelegateCommand<Customer> SelectCustomerCommand { get; }

        #endregion

        #region Ctor

        public CustomerSelectionModalViewModel(
            ModalNavigationStore modalNavigationStore,
            IDialogNavigationService dialogNavigationService,
            IApiClient apiClient,
            INotificationService notificationService) : base(modalNavigationStore)
        {
            _dialogNavigationService = dialogNavigationService;
            _apiClient = apiClient;
            _notificationService = notificationService;

            // The string parameter chooses which field the keyboard dialog edits.
            OpenKeyboardCommand = new DelegateCommand<string>(async (q) => await OpenKeyboard(q));

            ShowCreateNewCommand = new DelegateCommand(ExecuteShowCreateNew);
            CancelCreateCommand = new DelegateCommand(ExecuteCancelCreate);
            // ObservesCanExecute re-queries CanSaveNewCustomer whenever that property raises a
            // change notification.
            SaveNewCustomerCommand = new DelegateCommand(async () => await ExecuteSaveNewCustomer()).ObservesCanExecute(() => CanSaveNewCustomer);

            SelectCustomerCommand = new DelegateCommand<Customer>(ExecuteSelectCustomer);
        }

        private async Task OpenKeyboard(string q)
        {
            // In create mode, "phone" prefills the phone and any other key prefills the name; in
            // search mode the search text is used whatever the key.
            var keyboardParam = new KeyboardModalViewModelParam
            {
                Content = IsCreatingNew
                    ? (q == "phone" ? NewCustomerPhone : NewCustomerFio)
                    : SearchQuery
            };

            var result = await _dialogNavigationService.ShowDialogAsync<KeyboardModalViewModel, KeyboardModalViewModelParam>(keyboardParam);

            // A cancelled keyboard dialog leaves every field unchanged and also skips the
            // reassignment at the end.
            if (!result.IsSuccess)
                return;

            if (q == "phone")
                NewCustomerPhone = result.Value.Content;
            if (q == "name")
                NewCustomerFio = result.Value.Content;
            // Assigning through the property setter also starts a search.
            if (q == "search")
                SearchQuery = result.Value.Content;

            // Makes this view model the store's current one again once the keyboard dialog has
            // returned.
            _storeBase.CurrentViewModel = this;
        }
        #endregion

        #region Methods

        private async Task SearchCustomersAsync()
        {
            // Cancelling happens before the length check, so a query that becomes too short still
            // stops a pending search.
            _searchCts?.Cancel();
            _searchCts = new CancellationTokenSource();

            // A query of 0 or 1 characters empties the list instead of searching.
            if (string.IsNullOrWhiteSpace(SearchQuery) || SearchQuery.Length < 2)
            {
                Application.Current.Dispatcher.Invoke(() => Customers.Clear());
                return;
            }

            try
            {
                IsLoading = true;

                // Debounce: typing "ab" and then "abc" within 300 ms cancels the first search
                // here.
                await Task.Delay(300, _searchCts.Token);

                // SearchQuery is read again after the delay, so the text current at that moment is
                // what gets searched.
                var results = await _apiClient.SearchCustomers(SearchQuery, 7);

                // The bound collection is cleared and refilled on the UI thread.
                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    Customers.Clear();
                    foreach (var customer in results)
                        Customers.Add(customer);
                });
            }
            catch (OperationCanceledException)
            {
                // A superseded search exits quietly, and the finally block still clears IsLoading.
                return;
            }
            catch (Exception ex)
            {
                _notificationService.ShowNotificationWhenError($"Search error: {ex.Message}");
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Entering create mode starts from empty fields and no phone error.
        /// </summary>
        private void ExecuteShowCreateNew()
        {
            IsCreatingNew = true;
            NewCustomerFio = string.Empty;
            NewCustomerPhone = string.Empty;
            PhoneError = null;
        }

        private void ExecuteCancelCreate()
        {
            IsCreatingNew = false;
            NewCustomerFio = string.Empty;
            NewCustomerPhone = string.Empty;
            PhoneError = null;
        }

        private async Task ExecuteSaveNewCustomer()
        {
            try
            {
                IsLoading = true;
                PhoneError = null;

                // The phone is normalized before the existence check, so the check and the new
                // customer use the same form.
                string phoneNumber = NormalizePhone(NewCustomerPhone);

                bool exists = await _apiClient.CheckPhoneExists(phoneNumber);

                // A duplicate phone is shown as an inline error and the dialog stays open.
                if (exists)
                {
                    PhoneError = MessageStrings.Error_CustomerPhoneNumberAlreadyExist;
                    return;
                }

                // The customer is only built locally with a trimmed name and the local time; this
                // method does not send it to the API.
                Customer newCustomer = new Customer
                {
                    FIO = NewCustomerFio.Trim(),
                    PhoneNumber = phoneNumber,
                    Created = DateTime.Now,
                };

                Param.SelectedCustomer = newCustomer;
                CloseDialogOnSuccess(Param);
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

        private void ExecuteSelectCustomer(Customer customer)
        {
            // A null selection is ignored and the dialog stays open.
            if (customer == null)
                return;

            Param.SelectedCustomer = customer;
            CloseDialogOnSuccess(Param);
        }


        /// <summary>
        /// Strips spaces, hyphens and parentheses and adds a leading "+" when it is missing: "12
        /// (34) 567-89" becomes "+123456789". Blank input is returned unchanged.
        /// </summary>
        private string NormalizePhone(string phone)
        {
            if (string.IsNullOrWhiteSpace(phone))
                return phone;

            phone = phone.Replace(" ", "").Replace("-", "").Replace("(", "").Replace(")", "");

            if (!phone.StartsWith("+"))
                phone = "+" + phone;

            return phone;
        }

        public override void OnDialogOpen(CustomerSelectionModalParam model)
        {
            // A null model is replaced by a fresh parameter, so Param is never null afterwards.
            Param = model ?? new CustomerSelectionModalParam();
            Title = OrderStrings.CustomerSelectionModalView_SearchCustomer;
        }

        /// <summary>
        /// Cancels any pending search unless it is already cancelled, disposes the source, then
        /// runs the base cleanup.
        /// </summary>
        public override void Dispose()
        {
            if (_searchCts != null && !_searchCts.IsCancellationRequested)
                _searchCts?.Cancel();

            _searchCts?.Dispose();
            base.Dispose();
        }

        #endregion
    }
}
