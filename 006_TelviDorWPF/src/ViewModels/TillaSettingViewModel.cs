/*
 * Dialog that turns the Tilla integration on or off. The constructor fetches the current setting
 * in the background. On confirm, the flag is saved and the dialog closes with no result value.
 */
using TelviDor.API;
using TelviDor.API.Interfaces;
using TelviDor.Shared.DTO;
using TelviDor.WPF.Stores;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.ViewModels
{
    public class TillaSettingViewModel : ItemDialogViewModelBase<object>
    {
        private bool _isEnabled;
        private readonly IApiClient _apiClient;

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        public TillaSettingViewModel(ModalNavigationStore storeBase, IApiClient apiClient) : base(storeBase)
        {
            _apiClient = apiClient;

            // The load is fire-and-forget, so IsEnabled may still be false for a moment after the
            // dialog shows.
            Task.Run(async () =>
            {
                var result = await _apiClient.GetTillaSettings();
                // The flag is set on the UI dispatcher because the view binds to it. A null
                // response is treated as disabled.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    IsEnabled = result?.IsEnabled ?? false;
                });
            });
        }

        public override async Task ExecuteConfirmCommand()
        {
            var request = new TillaSettingsSaveDto() { IsEnabled = IsEnabled };
            var result = await _apiClient.UpdateTillaSettings(request);
            if (result != null &&
                result.IsSuccess)
            {
                // The dialog closes only on a non-null, successful result, and it passes null
                // because the dialog returns no data.
                CloseDialogOnSuccess(null);
            }
        }
    }
}
