/*
 * Edits the stop-list settings in a modal dialog. The constructor fetches the current setting on a
 * background task and copies its values into the bindable properties on the UI thread. Confirming
 * writes those values back to the setting, or to a new one when none was loaded, sends it to the
 * API and closes the dialog only when the update succeeds.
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
    public class StopListSettingViewModel : ItemDialogViewModelBase<StopListSetting>
    {
        private readonly IApiClient _apiClient;
        private StopListSetting _setting;
        public StopListSetting Setting
        {
            get => _setting;
            set => SetProperty(ref _setting, value);
        }

        private bool _notifyWebEvnovik;
        public bool NotifyWebEvnovik
        {
            get => _notifyWebEvnovik;
            set => SetProperty(ref _notifyWebEvnovik, value);
        }

        private int _interval;
        public int Interval
        {
            get => _interval;
            set => SetProperty(ref _interval, value);
        }

        private int _throttle;
        public int Throttle
        {
            get => _throttle;
            set => SetProperty(ref _throttle, value);
        }

        public StopListSettingViewModel(ModalNavigationStore storeBase,
            IApiClient apiClient) : base(storeBase)
        {
            _apiClient = apiClient;
            Title = SettingStrings.StopList_SettingsTitle;
            // The fetch is not awaited, so the dialog opens with default values (false and 0) that
            // are replaced once the result arrives. A null result leaves them at those defaults.
            Task.Run(async () =>
            {
                var setting = await _apiClient.GetStopListSetting();
                // Dispatcher.Invoke runs the assignments on the UI thread, since the view binds to
                // these properties.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    Setting = setting;
                    if (setting != null)
                    {
                        NotifyWebEvnovik = setting.NotifyWebEvnovik;
                        Interval = setting.Interval;
                        Throttle = setting.Throttle;
                    }
                });
            });
        }

        public override async Task ExecuteConfirmCommand()
        {
            // When no setting was loaded, a new one is created so the entered values can still be
            // saved.
            if (Setting == null)
            {
                Setting = new StopListSetting();
            }
            Setting.NotifyWebEvnovik = NotifyWebEvnovik;
            Setting.Interval = Interval;
            Setting.Throttle = Throttle;
            var result = await _apiClient.UpdateStopListSetting(Setting);
            // On failure the dialog stays open and no message is shown.
            if (result.IsSuccess)
            {
                CloseDialogOnSuccess(Setting);
            }
        }
    }
}
