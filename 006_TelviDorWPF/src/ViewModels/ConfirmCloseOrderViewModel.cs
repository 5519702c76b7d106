/*
 * Confirmation dialog that completes one order with a single fast-complete request. OnDialogOpen
 * receives a tuple of initial error text and order id. Confirming sends the order id, the
 * MustSuccessRegos flag and the current account id to the order service. It then builds an error
 * text from selected error codes, closes the dialog on success, and shows the text otherwise.
 * IsRunning is set for the duration of the request and always reset afterward.
 */
using TelviDor.API.Interfaces;
using TelviDor.Shared;
using TelviDor.Shared.Models;
using TelviDor.WPF.Models;
using TelviDor.WPF.State.Accounts;
using TelviDor.WPF.Stores;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.ViewModels
{
    public class ConfirmCloseOrderViewModel : ItemDialogViewModelBase<(string, int)>
    {
        #region FIELDS
        private int _orderId;
        private readonly IAccountStore _accountStore;
        private readonly IOrderApiV2Service _orderApiService;

        private bool _isRunning;
        private string _errorMessage;
        /// <summary>
        /// Starts as true and is sent unchanged in the CompleteOrder request unless changed through
        /// the property.
        /// </summary>
        private bool _mustSuccessRegos = true;


        #endregion

        #region PROPS
        /// <summary>
        /// Confirm is blocked while a request is running, which prevents sending the same order
        /// twice.
        /// </summary>
        public override bool CanConfirm => !IsRunning;

        public bool IsRunning
        {
            get => _isRunning;
            set => SetProperty(ref _isRunning, value);
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        public bool MustSuccessRegos
        {
            get => _mustSuccessRegos;
            set => SetProperty(ref _mustSuccessRegos, value);
        }

        #endregion

        #region CTOR
        public ConfirmCloseOrderViewModel(ModalNavigationStore storeBase, IAccountStore accountStore, IOrderApiV2Service orderApiService) : base(storeBase)
        {
            _accountStore = accountStore;
            _orderApiService = orderApiService;
        }

        #endregion

        #region METHODS

        public override async Task ExecuteConfirmCommand()
        {
            try
            {
                IsRunning = true;
                ErrorMessage = string.Empty;
                // No catch surrounds this call: an exception, including a null CurrentAccount,
                // propagates to the caller after the finally block resets IsRunning.
                var result = await _orderApiService.FastCompleteOrder(new CompleteOrder() { Id = _orderId, MustSuccessRegos = MustSuccessRegos, WorkerCloseId = _accountStore.CurrentAccount.Id});

                var errorMessage = string.Empty;
                // For these two codes the text is the ErrorContainer lookup followed by the server
                // message on a new line, e.g. lookup "X" and message "Y" give "X\nY".
                if(result.ErrorCode == Constants.SomeProductsDontHaveIcpsOrBarCode || result.ErrorCode == Constants.OrderItemLabelEmptyOrNotEnougthException)
                {
                    errorMessage = ErrorContainer.GetErrorMessage(result.ErrorCode);
                    errorMessage += "\n" + result.Message;
                }

                // A Regos error shows only the server message; any other code leaves errorMessage
                // empty.
                if (result.ErrorCode == Constants.RegosError)
                    errorMessage = result.Message;

                // On success the dialog closes with an empty message and the order id, and the
                // error text below is still assigned.
                if (result.IsSuccess)
                    CloseDialogOnSuccess((string.Empty, _orderId));



                Application.Current.Dispatcher.Invoke(() =>
                {
                    ErrorMessage = errorMessage;
                });


                return;
            }
            finally
            {
                // Reset on the UI thread on every path, whether the request succeeded, failed or
                // threw.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    IsRunning = false;
                });
            }
           
        }

        public override void OnDialogOpen((string, int) model)
        {
            // Item2 is the order id used by the next confirm; Item1 is shown as the error text
            // when the dialog opens.
            _orderId = model.Item2;

            ErrorMessage = model.Item1;

           

        }

        #endregion
    }
}
