/*
 * Collects the payments for one order in a modal dialog and saves them through the order API.
 * OnDialogOpen supplies the order Id and total. Choosing a payment method finds or creates a
 * PaymentOrderViewModel in Payments and selects it, and the keypad, exact-sum and currency
 * commands then change that selected payment's amount. Every change to the collection or to a
 * payment's amount raises the derived totals, so UnpaidTotal, PaymentTotal and Change stay current
 * in the view. Removed payments that have a positive Id are gathered in _canceledPayments and sent
 * for deletion with the remaining payments when the user saves.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using TelviDor.API.Interfaces;
using TelviDor.Shared.DTO;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Localization;
using TelviDor.WPF.Models;
using TelviDor.WPF.Models.ViewModels;
using TelviDor.WPF.Stores;
using Microsoft.Extensions.Logging;
using Prism.Commands;

namespace TelviDor.WPF.ViewModels
{
    /// <summary>
    /// Input handed to the dialog through OnDialogOpen; OrderId tags every payment sent to the API
    /// and Total is the amount the payments must reach before saving is allowed.
    /// </summary>
    public class ExternalOrderPaymentViewModelParam
    {
        public int OrderId { get; set; }
        public decimal Total { get; set; }
        /// <summary>
        /// Not read here; it goes back to the caller because the whole param object is passed to
        /// CloseDialogOnSuccess.
        /// </summary>
        public ExternalOrderPaymentAction ActionAfterPayment { get; set; }
    }




    public class ExternalOrderPaymentViewModel: ItemDialogViewModelBase<ExternalOrderPaymentViewModelParam>
    {
        /// <summary>
        /// Ids of removed payments whose Id is positive; sent as DeletedPrepaymentsListId on save.
        /// </summary>
        private readonly List<int> _canceledPayments;
        private readonly PaymentMethodStore _paymentMethodStore;
        private readonly IDialogNavigationService _dialogNavigationService;
        private readonly IOrderApiV2Service _orderApiV2Service;
        private readonly ILogger<ExternalOrderPaymentViewModel> _logger;
        private ExternalOrderPaymentViewModelParam _param;
        private decimal _total;

        public PaymentOrderObservableCollection Payments { get; set; }
        /// <summary>
        /// False while SelectedPayment is being changed, so that selecting an existing payment
        /// re-syncs the method without opening the method picker dialog.
        /// </summary>
        private bool _canOpenSelectedPaymentMethod = true;
        private PaymentOrderViewModel _selectedPayment;
        public PaymentOrderViewModel SelectedPayment
        {
            get => _selectedPayment;
            // The callback runs only when the value actually changes. Clearing the flag first
            // makes PaymentSelected's update of SelectedPaymentMethod take the by-type path in
            // PaymentMethodSelected, which looks the payment up by type instead of asking the user
            // again.
            set => SetProperty(ref _selectedPayment, value, () =>
            {
                _canOpenSelectedPaymentMethod = false;
                PaymentSelected();
                OnPropertyChanged(nameof(CanSetSum));
                OnPropertyChanged(nameof(CurrentPaymentAmount));
                _canOpenSelectedPaymentMethod = true;
            });
        }
        private PaymentMethodViewModel _selectedPaymentMethod;
        public PaymentMethodViewModel SelectedPaymentMethod
        {
            get => _selectedPaymentMethod;
            // Choosing a method finds or creates its payment, possibly through the picker dialog,
            // and then raises the amount and CanSetSum so the keypad commands re-check whether
            // they can run.
            set => SetProperty(ref _selectedPaymentMethod, value, () =>
            {
                PaymentMethodSelected();
                OnPropertyChanged(nameof(CurrentPaymentAmount));
                OnPropertyChanged(nameof(CanSetSum));
            });
        }
        /// <summary>
        /// Indicates if the user can set the payment sum
        /// </summary>
        public bool CanSetSum => SelectedPaymentMethod != null && SelectedPayment != null;
        public decimal CurrentPaymentAmount => SelectedPayment != null ? SelectedPayment.PaymentAmount : 0;
        public decimal Total => _total;
        /// <summary>
        /// Example: Total 100 with payments summing 120 gives UnpaidTotal 0 and Change 20, and
        /// payments summing 70 give UnpaidTotal 30 and Change 0.
        /// </summary>
        public decimal UnpaidTotal => Total > PaymentTotal ? Total - PaymentTotal : 0;
        /// <summary>
        /// Recomputed on every read by summing all payments, so the view only sees new values when
        /// the handlers below raise change notifications.
        /// </summary>
        public decimal PaymentTotal => Payments.Sum(t => t.PaymentAmount);
        public decimal Change => PaymentTotal > Total ? PaymentTotal - Total : 0;
        public IEnumerable<PaymentMethodViewModel> PaymentMethods => _paymentMethodStore.PaymentMethodsByTypes;
        public IEnumerable<PaymentCurrencyData> PaymentCurrencies { get; }


        #region Commands
        public ICommand CancelPaymentCommand { get; }
        public ICommand SelectNumberCommand { get; }
        public ICommand CancelDigitCommand { get; }
        public ICommand SetExactSumCommand { get; }
        public ICommand PaymentCurrencySelected { get; }
        public ICommand SavePaymentCommand { get; }
        #endregion
        public ExternalOrderPaymentViewModel(ModalNavigationStore storeBase,
            PaymentMethodStore paymentMethodStore,
            IDialogNavigationService dialogNavigationService,
            IOrderApiV2Service orderApiV2Service,
            ILogger<ExternalOrderPaymentViewModel> logger) : base(storeBase)
        {
            _paymentMethodStore = paymentMethodStore;
            _dialogNavigationService = dialogNavigationService;
            _orderApiV2Service = orderApiV2Service;
            _logger = logger;
            Payments = new PaymentOrderObservableCollection();
            CancelPaymentCommand = new DelegateCommand<PaymentOrderViewModel>(CancelPayment);
            // These four commands are enabled only while both a payment method and a payment are
            // selected. ObservesCanExecute re-checks whenever CanSetSum is raised, which is why
            // the setters and the collection handler raise it.
            SelectNumberCommand = new DelegateCommand<string>(DigitSelected)
                .ObservesCanExecute(() => CanSetSum);
            CancelDigitCommand = new DelegateCommand(ClearCurrentAmount)
                .ObservesCanExecute(() => CanSetSum);
            SetExactSumCommand = new DelegateCommand(SetExactSum)
                .ObservesCanExecute(() => CanSetSum);
            PaymentCurrencySelected = new DelegateCommand<PaymentCurrencyData>(ExecutePaymentCurrencySelected)
                .ObservesCanExecute(() => CanSetSum);
            // Saving and cancelling a payment have no can-execute check.
            SavePaymentCommand = new DelegateCommand(async () => await SavePayment());
            // Adding or removing payments refreshes the totals, while edits inside one payment are
            // covered by its PaymentAmountChanged subscription instead.
            Payments.CollectionChanged += Payments_CollectionChanged;
            _canceledPayments = new List<int>();
            PaymentCurrencies = PaymentCurrencyData.GetDefault();
        }

        private async Task SavePayment()
        {
            try
            {
                // Underpayment blocks saving, while overpayment is allowed and shows as Change.
                // Example: Total 100 with payments of 95 stops here, and payments of 120 are
                // saved.
                if (PaymentTotal < Total)
                {
                    MessageBox.Show(MessageStrings.Error_OrderTotal_IsNotEqualsToPayments);
                    return;
                }
                // Sends the order's full current payment list together with the Ids of removed
                // payments in one request; _param must already be set by OnDialogOpen.
                var result = await _orderApiV2Service.SaveOrderPayments(new OrderPrepaymentRequest
                {
                    OrderId = _param.OrderId,
                    DeletedPrepaymentsListId = _canceledPayments,
                    Prepayments = Payments.Select(t => new PaymentOrderDto(t.Id, _param.OrderId, false, t.PaymentType,
                        t.PaymentAmount,
                        t.PaymentMethodId,
                        t.Title,"", false)),
                    
                });
                if (result != null && result.IsSuccess)
                {
                    CloseDialogOnSuccess(_param);
                }
                else
                {
                    // A null result is reported with error code 0.
                    MessageBox.Show(ErrorContainer.GetErrorMessage(result?.ErrorCode ?? 0));
                }
            }
            catch (Exception exception)
            {
                _logger.LogError(exception.ToString());
                MessageBox.Show(CommonStrings.SomethingWentWrong);
            }
        }

        private void ExecutePaymentCurrencySelected(PaymentCurrencyData paymentCurrencyData)
        {
            if (SelectedPayment != null)
            {
                // Adds the currency denomination to the current amount; for example, 50 plus a 20
                // button gives 70.
                SelectedPayment.PaymentAmount += paymentCurrencyData.Amount;
                OnPropertyChanged(nameof(CurrentPaymentAmount));
            }
        }

        private void Payments_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(UnpaidTotal));
            OnPropertyChanged(nameof(PaymentTotal));
            OnPropertyChanged(nameof(CanSetSum));
            OnPropertyChanged(nameof(Change));
        }

        private void SetExactSum()
        {
            // Tops the selected payment up by whatever is still unpaid. Example: Total 100, cash
            // 30 and card 0 selected gives card 70; if nothing is unpaid, the amount stays as it
            // is.
            SelectedPayment.PaymentAmount += UnpaidTotal;
            OnPropertyChanged(nameof(CurrentPaymentAmount));
        }
        
        private void ClearCurrentAmount()
        {
            SelectedPayment.PaymentAmount = 0;
            OnPropertyChanged(nameof(CurrentPaymentAmount));
        }

        private void DigitSelected(string character)
        {
            // Appends the pressed key to the text form of the current amount and parses the result
            // back. Example: 12 and "3" give "123", so 123; 0 and "7" give "07", so 7.
            SelectedPayment.PaymentAmount = decimal.Parse(CurrentPaymentAmount + character);
            OnPropertyChanged(nameof(CurrentPaymentAmount));
        }


        /// <summary>
        /// Cancels the payment
        /// </summary>
        private void CancelPayment(PaymentOrderViewModel paymentOrderViewModel)
        {
            // Detaching first stops the removed payment from raising total updates on this view
            // model later.
            paymentOrderViewModel.PaymentAmountChanged -= PaymentAmountChanged;
            Payments.Remove(paymentOrderViewModel);
            // Only payments with a positive Id go to the deletion list; the others are just
            // dropped from Payments.
            if (paymentOrderViewModel.Id > 0)
            {
                _canceledPayments.Add(paymentOrderViewModel.Id);    
            }
            // Clearing the method disables the keypad commands through CanSetSum.
            SelectedPaymentMethod = null;
        }


        /// <summary>
        /// Selects the payment method matching the selected payment's type
        /// </summary>
        private void PaymentSelected()
        {
            if (SelectedPayment == null)
                return;

            // Picks the first method whose type matches; the result is null when none matches,
            // which leaves the keypad disabled.
            SelectedPaymentMethod =
                PaymentMethods.FirstOrDefault(t => t.PaymentType == SelectedPayment.PaymentType);
        }


        /// <summary>
        /// Asks the user to select a payment method or creates new order payment based on selected payment method
        /// </summary>
        private void PaymentMethodSelected()
        {
            if (SelectedPaymentMethod == null)
                return;
            // The picker dialog is shown only when more than one cashbox method shares the chosen
            // type and the change did not come from selecting a payment; otherwise the payment is
            // matched by type alone.
            if (_paymentMethodStore.CashboxPaymentMethods
                    .Where(t => t.PaymentType == SelectedPaymentMethod.PaymentType).Count() > 1 &&
                _canOpenSelectedPaymentMethod)
            {
                // Kept so the callback can put this dialog back as the current modal view after
                // the picker closes.
                var currentVm = this;
                _dialogNavigationService.ShowDialog<SelectPaymentMethodViewModel, SelectPaymentMethodViewModelParam>(new SelectPaymentMethodViewModelParam()
                {
                    SelectedPaymentMethod = SelectedPaymentMethod
                }, callback =>
                {
                    if (callback.IsSuccess)
                    {
                        HandleSelectedPaymentMethodById(callback.Value.SelectedPaymentMethod);
                    }
                    else
                    {
                        // Cancelling the picker clears both selections, which disables the keypad.
                        SelectedPaymentMethod = null;
                        SelectedPayment = null;
                    }
                    _storeBase.CurrentViewModel = currentVm;
                });
                return;
            }
            HandleSelectedPaymentMethodByType(SelectedPaymentMethod);
        }

        private void HandleSelectedPaymentMethodByType(PaymentMethodViewModel paymentMethodViewModel)
        {
            // An existing payment of the same type is reused instead of adding another one.
            var orderPayment = Payments.GetByType(paymentMethodViewModel.PaymentType);
            if (orderPayment == null)
            {
                orderPayment = PaymentOrderViewModel.CreateNewPayment(_param.OrderId, 0, 
                    paymentMethodViewModel, false);
                // Subscribed before adding so that its amount edits refresh the totals;
                // CancelPayment and Unsubscribe detach it.
                orderPayment.PaymentAmountChanged += PaymentAmountChanged;
                Payments.Add(orderPayment);
            }
            SelectedPayment = orderPayment;
        }

        private void HandleSelectedPaymentMethodById(PaymentMethodViewModel paymentMethodViewModel)
        {
            // Matches by method Id instead of by type, so two methods of the same type each get
            // their own payment.
            var orderPayment = Payments.GetByMethodId(paymentMethodViewModel.Id);
            if (orderPayment == null)
            {
                orderPayment = PaymentOrderViewModel.CreateNewPayment(_param.OrderId, 0, 
                    paymentMethodViewModel, false);
                orderPayment.PaymentAmountChanged += PaymentAmountChanged;
                Payments.Add(orderPayment);
            }
            SelectedPayment = orderPayment;
        }

        /// <summary>
        /// Raised by a single payment when its amount changes, since such edits do not touch the
        /// collection.
        /// </summary>
        private void PaymentAmountChanged(PaymentOrderViewModel paymentOrderViewModel)
        {
            OnPropertyChanged(nameof(UnpaidTotal));
            OnPropertyChanged(nameof(PaymentTotal));
            OnPropertyChanged(nameof(Change));
        }

        public override void Dispose()
        {
            Unsubscribe();
            base.Dispose();
        }

        /// <summary>
        /// Detaches every handler this view model attached, both on the collection and on each
        /// remaining payment.
        /// </summary>
        private void Unsubscribe()
        {
            Payments.CollectionChanged -= Payments_CollectionChanged;
            foreach (var paymentOrderViewModel in Payments)
            {
                paymentOrderViewModel.PaymentAmountChanged -= PaymentAmountChanged;
            }
        }

        /// <summary>
        /// Must run before any payment is created or saved, since both read _param.OrderId. Total
        /// and UnpaidTotal are raised here because _total is a plain field.
        /// </summary>
        public override void OnDialogOpen(ExternalOrderPaymentViewModelParam model)
        {
            _param = model;
            _total = model.Total;
            Title = FinanceStrings.Payment;
            OnPropertyChanged(nameof(Total));
            OnPropertyChanged(nameof(UnpaidTotal));
        }
    }
}
