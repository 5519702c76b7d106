/*
 * Edits the Tasnif integration settings (URL, login, password and the label-validation flag) in a
 * modal dialog. The constructor loads the current setting from the API in the background and
 * applies it on the UI thread. Confirming copies the fields into the setting, creating one if none
 * was loaded, saves it through the API and closes the dialog with it only on success.
 */
using TelviDor.API;
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.WPF.Localization;
using TelviDor.WPF.Stores;
using System;
using System.Threading.Tasks;

namespace TelviDor.WPF.ViewModels
{
    public class TasnifSettingViewModel : ItemDialogViewModelBase<TasnifSetting>
    {
        private readonly IApiClient _apiClient;
        private TasnifSetting _setting;
        public TasnifSetting Setting
        {
            get => _setting;
            set => SetProperty(ref _setting, value);
        }

        private string _url;
        public string Url
        {
            get => _url;
            set => SetProperty(ref _url, value);
        }

        private string _login;
        public string Login
        {
            get => _login;
            set => SetProperty(ref _login, value);
        }

        private string _password;
        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        private bool _ignoreLabelValidation;
        public bool IgnoreLabelValidation
        {
            get => _ignoreLabelValidation;
            set => SetProperty(ref _ignoreLabelValidation, value);
        }

        public TasnifSettingViewModel(ModalNavigationStore storeBase,
            IApiClient apiClient) : base(storeBase)
        {
            _apiClient = apiClient;
            Title = IntegrationStrings.Tasnif_SettingsTitle;
            // Not awaited: the fields start as null and false and are filled when the response
            // arrives. With a null response they stay that way and Setting stays null.
            Task.Run(async () =>
            {
                var setting = await _apiClient.GetTasnifSetting();
                // Dispatcher.Invoke runs the assignments on the UI thread, since the view binds to
                // these properties.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    Setting = setting;
                    if (setting != null)
                    {
                        Url = setting.Url;
                        Login = setting.Login;
                        Password = setting.Password;
                        IgnoreLabelValidation = setting.IgnoreLabelValidation;
                    }
                });
            });
        }

        public override async Task ExecuteConfirmCommand()
        {
            if (Setting == null)
            {
                // With no loaded setting a new one is created, so the entered values can still be
                // saved.
                Setting = new TasnifSetting();
            }
            Setting.Url = Url;
            Setting.Login = Login;
            Setting.Password = Password;
            Setting.IgnoreLabelValidation = IgnoreLabelValidation;
            var result = await _apiClient.UpdateTasnifSetting(Setting);
            // A failed update leaves the dialog open and shows no message.
            if (result.IsSuccess)
            {
                CloseDialogOnSuccess(Setting);
            }
        }
    }
}
