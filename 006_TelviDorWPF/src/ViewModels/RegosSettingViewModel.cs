/*
 * A settings dialog for the Regos integration that edits the service item fields, the delivery
 * item fields and the VAT values. The constructor loads the stored setting in the background and
 * copies each field, including its Id, into bindable properties. A code built digit by digit
 * through SelectNumberCommand is compared with the configured base-setting password, and Success
 * is true only while they match. Confirm builds a RegosSetting from the properties, updates it
 * when Id is positive or creates it otherwise, and closes the modal on success. A key-down
 * subscription made in the constructor is removed again in Dispose.
 */
using TelviDor.API.Interfaces;
using TelviDor.API.Services;
using TelviDor.Domain.Entities;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Services;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Stores;
using Prism.Commands;
using Prism.Ioc;
using System;
using System.Security;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace TelviDor.WPF.ViewModels
{
    public class RegosSettingViewModel : ViewModelBase
    {
        private string accessPassword;
        private readonly ModalNavigationStore _modalNavigationStore;
        private readonly KeyDownUpStore _keyDownUpStore;
        private readonly IRegEditValueProvider _regEditValueProvider;
        private readonly IApplicationApiService _applicationApiService;

        public string AccessPassword
        {
            get { return accessPassword; }
            set
            {
                // Every change, including each appended digit, re-evaluates Success.
                SetProperty(ref accessPassword, value);
                OnAccessPasswordChanged();
            }
        }

        private string _password;
        private bool _success;

        public bool Success
        {
            get { return _success; }
            set { SetProperty(ref _success, value); }
        }

        private string _delivericps;

        public string DeliverIcps
        {
            get { return _delivericps; }
            set { SetProperty(ref _delivericps, value); }
        }

        private string _deliverBarcode;

        public string DeliverBarcode
        {
            get { return _deliverBarcode; }
            set { SetProperty(ref _deliverBarcode, value); }
        }

        private string _deliverTitle;

        public string DeliverTitle
        {
            get { return _deliverTitle; }
            set { SetProperty(ref _deliverTitle, value); }
        }

        private string _serviceicps;

        public string ServiceIcps
        {
            get { return _serviceicps; }
            set { SetProperty(ref _serviceicps, value); }
        }

        private string _serviceBarcode;

        public string ServiceBarcode
        {
            get { return _serviceBarcode; }
            set { SetProperty(ref _serviceBarcode, value); }
        }

        private string _ServiceTitle;

        public string ServiceTitle
        {
            get { return _ServiceTitle; }
            set { SetProperty(ref _ServiceTitle, value); }
        }

        private bool _UseVAT;

        public bool UseVAT
        {
            get { return _UseVAT; }
            set { SetProperty(ref _UseVAT, value); }
        }

        private decimal _VATPercent;

        public decimal VATPercent
        {
            get { return _VATPercent; }
            set { SetProperty(ref _VATPercent, value); }
        }

        private decimal _vatPercentLocal;

        public decimal VATPercentLocal
        {
            get { return _vatPercentLocal; }
            set { SetProperty(ref _vatPercentLocal, value); }
        }

        /// <summary>
        /// Id stays 0 until the load finishes. If Confirm runs before that, it creates a new
        /// setting instead of updating.
        /// </summary>
        public int Id { get; set; }
        public DelegateCommand<string> SelectNumberCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }
        public DelegateCommand ConfirmCommand { get; set; }



        public RegosSettingViewModel(ModalNavigationStore modalNavigationStore,
            KeyDownUpStore keyDownUpStore, IRegEditValueProvider regEditValueProvider, IApplicationApiService applicationApiService)
        {

            _modalNavigationStore = modalNavigationStore;
            _keyDownUpStore = keyDownUpStore;
            _regEditValueProvider = regEditValueProvider;
            _applicationApiService = applicationApiService;

            #region commands initialization

            CancelCommand = new DelegateCommand(() =>
            {
                // Cancel closes the dialog without saving, so any edits are discarded.
                _modalNavigationStore.Close();
            });

            ConfirmCommand = new DelegateCommand(ExecuteConfirmCommand);
            SelectNumberCommand = new DelegateCommand<string>(ExecuteSelectNumberCommand);

            #endregion

            // The load runs on a pool thread and is not awaited. The fields fill in when the
            // request returns and hold their defaults until then.
            Task.Run(async () =>
            {
                var setting = await _applicationApiService.GetRegosSetting();
                Id = setting.Id;
                UseVAT = setting.UseVAT;
                VATPercent = setting.VATPercent;
                ServiceTitle = setting.ServiceTitle;
                ServiceIcps = setting.ServiceIcps;
                ServiceBarcode = setting.ServiceBarcode;
                DeliverBarcode = setting.DeliverBarcode;
                DeliverIcps = setting.DeliverIcps;
                DeliverTitle = setting.DeliverTitle;
                VATPercentLocal = setting.VATPercentLocal;
            });

            // The handler is subscribed here and removed in Dispose, so the store stops calling it
            // once the dialog is disposed.
            keyDownUpStore.KeyDownEvent += KeyDownUpStore_KeyDownEvent;
        }

        private void KeyDownUpStore_KeyDownEvent(KeyEventArgs e)
        {
            // This reacts to S only while both left Ctrl and left Shift are held. The right-hand
            // modifier keys do not count.
            if (e.Key == Key.S && Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftShift))
            {
                try
                {
                    Clipboard.SetText(_password);
                }
                catch (Exception)
                {
                    Clipboard.SetText("Error");
                }
            }
        }

        private async void ExecuteConfirmCommand()
        {
            try
            {
                RegosSetting request = new RegosSetting
                {
                    ServiceIcps = ServiceIcps,
                    Id = Id,
                    ServiceTitle = ServiceTitle,
                    UseVAT = UseVAT,
                    VATPercent = VATPercent,
                    ServiceBarcode = ServiceBarcode,
                    DeliverBarcode = DeliverBarcode,
                    DeliverTitle = DeliverTitle,
                    DeliverIcps = DeliverIcps,
                    VATPercentLocal = VATPercentLocal,
                };

                bool isSuccess = false;

                // A positive Id means a setting was loaded, so it is updated. Otherwise a new
                // setting is created.
                if (Id > 0)
                {
                    var response = await _applicationApiService.UpdateRegosSetting(request);
                    isSuccess = response.IsSuccess;
                }
                else
                {
                    var response = await _applicationApiService.CreateRegosSetting(request);
                    // Create counts as a success whenever any response object comes back; no
                    // status on it is checked.
                    if (response != null)
                    {
                        isSuccess = true;
                    }
                }

                // On failure the dialog stays open and no message is shown.
                if (isSuccess)
                {
                    _modalNavigationStore.Close();
                }
            }
            catch (SecurityException)
            {

            }
            catch (Exception e)
            {
                // Other exceptions show their message. A SecurityException is caught above and
                // ignored.
                System.Windows.Forms.MessageBox.Show(e.Message);
            }
        }


        private void ExecuteSelectNumberCommand(string n)
        {
            // Digits are appended to the current text, so pressing 1 and then 2 gives "12". When
            // the text starts as null, += produces just the digit.
            AccessPassword += n;
        }

        private void OnAccessPasswordChanged()
        {
            // This is an exact string comparison, so one extra or wrong digit sets Success back to
            // false.
            if (Constants.DefaultPasswordForBaseSetting == AccessPassword)
            {
                Success = true;
            }
            else
            {
                Success = false;
            }
        }

        public override void Dispose()
        {
            // Disposing only unsubscribes the key handler.
            _keyDownUpStore.KeyDownEvent -= KeyDownUpStore_KeyDownEvent;
        }
    }
}
