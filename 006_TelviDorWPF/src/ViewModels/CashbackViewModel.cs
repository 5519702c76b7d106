/*
 * Dialog that checks an entered QR token with the call-center cashback service and returns it to
 * the caller once it is valid. Pressing Return with non-blank QrCode, while no check is running,
 * starts the check. It clears the previous result, sets status to Pending and calls CheckToken.
 * The response then fills in the phone and balance or an error text, stores a CashbackAndToken,
 * and sets status to Success or Error. The OperationStatus setter re-raises the derived flags, so
 * CanConfirm becomes true only after a Success. Confirm closes the dialog with the stored token.
 */
using TelviDor.API;
using TelviDor.API.Interfaces;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using TelviDor.WPF.Models;
using TelviDor.WPF.Models.Enumerations;
using TelviDor.WPF.Stores;
using Prism.Commands;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace TelviDor.WPF.ViewModels
{
    public class CashbackViewModel : ItemDialogViewModelBase<CashbackArgs>
    {
        #region FIELDS

        private readonly ICallCenterCashbackApiService _callCenterCashbackApiService;
        /// <summary>
        /// Set from every response that arrives, including failed ones, and never cleared, so a
        /// token can remain from an earlier check; CanConfirm also requires Success, which keeps a
        /// stale token from being confirmed after a later failure.
        /// </summary>
        CashbackAndToken _cashbackToken;
        QrOperationStatus _operationStatus;
        string _errorMessage;
        string _qrCode;
        string _phoneNumber;
        bool _isRunning;
        decimal _balance;
        #endregion

        #region PROPS
        /// <summary>
        /// Success, Error, WaitingOrPending, Pending and CanConfirm are computed from this status
        /// and have no setters, so this callback raises their change notifications; without it
        /// their bindings would not refresh.
        /// </summary>
        public QrOperationStatus OperationStatus { get => _operationStatus; set => SetProperty(ref _operationStatus, value, () =>
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                OnPropertyChanged(nameof(Success));
                OnPropertyChanged(nameof(Error));
                OnPropertyChanged(nameof(WaitingOrPending));
                OnPropertyChanged(nameof(Pending));
                OnPropertyChanged(nameof(CanConfirm));
            });
        }); }
        public string ErrorMessage { get => _errorMessage; set => SetProperty(ref _errorMessage, value); }
        public string QrCode { get => _qrCode; set => SetProperty(ref _qrCode, value); }
        public string PhoneNumber { get => _phoneNumber; set => SetProperty(ref _phoneNumber, value); }
        public bool IsRunning { get => _isRunning; set => SetProperty(ref _isRunning, value); }
        public decimal Balance { get => _balance; set => SetProperty(ref _balance, value); }
        public bool Success => OperationStatus == QrOperationStatus.Success;
        public bool Error => OperationStatus == QrOperationStatus.Error;
        public bool WaitingOrPending => OperationStatus == QrOperationStatus.Waiting || OperationStatus == QrOperationStatus.Pending;
        public bool Pending => OperationStatus == QrOperationStatus.Pending;

        public double MaxHeigth { get; set; }
        public override bool CanConfirm
        {
            // Both conditions matter: Success alone could be true without a token only if status
            // were set elsewhere, and a token alone stays set after failed checks.
            get => Success && _cashbackToken  != null;
        }

        public DelegateCommand<KeyEventArgs> QrCodeKeyDownEventCommand { get; set; }

        #endregion

        #region CTOR
        public CashbackViewModel(CalcNavigationStore storeBase, HeigthWidthStore heigthWidthStore, ICallCenterCashbackApiService callCenterCashbackApiService) : base(storeBase)
        {
            QrCodeKeyDownEventCommand = new DelegateCommand<KeyEventArgs>(ExecuteQrCodeKeyDownEventCommand);
            _callCenterCashbackApiService = callCenterCashbackApiService;

            // The height is read once at construction; later changes in the store do not reach
            // this dialog.
            MaxHeigth = heigthWidthStore.LayoutContentHeigth;

        }

        #endregion

        #region METHODS

        public override Task ExecuteConfirmCommand()
        {
            // The stored token goes back to the caller in CashbackArgs before the base confirm
            // logic runs.
            CloseDialogOnSuccess(new CashbackArgs() { CashbackToken = _cashbackToken });
            return base.ExecuteConfirmCommand();
        }

        private async void ExecuteQrCodeKeyDownEventCommand(KeyEventArgs e)
        {
            if (e.Key != Key.Return)
                return;

            if (string.IsNullOrWhiteSpace(QrCode))
                return;

            // Repeated Return presses while a request is in flight are ignored, so only one
            // CheckToken call runs at a time.
            if (IsRunning)
                return;

            // The previous phone, balance and error are cleared first, so no old result shows
            // while the status is Pending.
            ErrorMessage = string.Empty;
            PhoneNumber = string.Empty;
            Balance = decimal.Zero;
            IsRunning = true;
            OperationStatus = QrOperationStatus.Pending;

            try
            {
                var cashbackResponse = await _callCenterCashbackApiService.CheckToken(new CashbackToken() { Token = QrCode });

                Application.Current.Dispatcher.Invoke(() =>
                {
                    // A status not listed here leaves ErrorMessage empty, yet the operation still
                    // ends as Error because it is not Ok.
                    switch (cashbackResponse.CashbackStatus)
                    {
                        case CashbackStatus.Ok:
                            PhoneNumber = cashbackResponse.PhoneNumber;
                            Balance = cashbackResponse.Balance;
                            break;
                        case CashbackStatus.TokenIsInvalid:
                            ErrorMessage = "Недействительный qr код";
                            break;
                        case CashbackStatus.LessThanMinimumBalance:
                            ErrorMessage = "Недостаточно средств на счету";
                            break;
                        case CashbackStatus.InternaleServerError:
                            ErrorMessage = "Что то пошло не так";
                            break;
                    }


                    // The token is built before the status change so that CanConfirm, re-raised by
                    // the status setter, already sees it; QrCode is read as it is when the
                    // response arrives.
                    _cashbackToken = new CashbackAndToken() { Cashback = cashbackResponse.Balance, Token = QrCode, PhoneNumber = cashbackResponse.PhoneNumber };
                    OperationStatus = cashbackResponse.CashbackStatus == CashbackStatus.Ok ? QrOperationStatus.Success : QrOperationStatus.Error;
                });

               

            }
            catch (Exception )
            {
                // Any exception from CheckToken ends as Error with ErrorMessage still empty from
                // the reset above.
                OperationStatus = QrOperationStatus.Error;
            }
            finally
            {
                // Runs on success, failure and exception, so the next Return press can start a new
                // check.
                IsRunning = false;
            }
            
        }

        #endregion
    }
}
