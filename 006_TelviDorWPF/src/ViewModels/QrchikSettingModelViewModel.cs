/*
 * A modal dialog for the QrchikSetting integration. The constructor starts loading the stored
 * setting from the API without awaiting it. PullCommand fetches a fresh setting through
 * PullQrchikSetting, reporting progress in StatusText and failures in a MessageBox. IsPulling
 * gates the command so that only one pull runs at a time. Confirming closes the dialog with a null
 * result.
 */
using TelviDor.API;
using TelviDor.Domain.Entities;
using TelviDor.Shared.Responses;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Localization;
using TelviDor.WPF.Stores;
using Prism.Commands;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.ViewModels
{
    public class QrchikSettingModelViewModel : ItemDialogViewModelBase<object>
    {
        #region Fields

        private readonly IApiClient _apiClient;
        private bool _isActive;
        private QrchikSetting _setting;
        private bool _isPulling;
        private string _statusText;



        #endregion

        #region Ctor
        public QrchikSettingModelViewModel(ModalNavigationStore storeBase, IApiClient apiClient) : base(storeBase)
        {
            _apiClient = apiClient;
            // The command's can-execute follows CanPull, which is re-announced whenever IsPulling
            // changes.
            PullCommand = new DelegateCommand(async () => await PullSetting()).ObservesCanExecute(() => CanPull);
            // Not awaited, so the constructor returns before Setting is filled, and the value
            // appears once the API call completes.
            LoadSetting();
        }
        #endregion

        #region Properties

        public bool IsActive
        {
            get => _isActive;
            set => SetProperty(ref _isActive, value);
        }

        public QrchikSetting Setting
        {
            get => _setting;
            set => SetProperty(ref _setting, value);
        }

        public bool IsPulling
        {
            get => _isPulling;
            set => SetProperty(ref _isPulling, value, () => OnPropertyChanged(nameof(CanPull)));
        }

        public bool CanPull => !IsPulling;

        public string StatusText
        {
            get => _statusText;
            set => SetProperty(ref _statusText, value);
        }

        public DelegateCommand PullCommand { get; }

        #endregion

        #region Methods

        private async Task PullSetting()
        {
            // Re-entry guard that works in addition to the command's can-execute.
            if (IsPulling)
                return;

            IsPulling = true;
            StatusText = IntegrationStrings.Qrchik_LoadingSettings;

            try
            {
                Result<QrchikSetting> result = await _apiClient.PullQrchikSetting();

                // A null result, a failed result and a missing value are all handled the same way:
                // the server's message is shown when it is not blank, otherwise a generic failure
                // text.
                if (result == null || !result.IsSuccess || result.Value == null)
                {
                    StatusText = null;
                    MessageBox.Show(string.IsNullOrWhiteSpace(result?.Message)
                        ? IntegrationStrings.Qrchik_PullFailed
                        : result.Message);
                    return;
                }

                // The whole Setting object is replaced, not merged field by field.
                Setting = result.Value;
                StatusText = IntegrationStrings.Qrchik_SettingsLoaded;
            }
            catch (Exception)
            {
                // On an exception the status text is cleared and the generic failure message is
                // shown; the finally block re-enables pulling.
                StatusText = null;
                MessageBox.Show(IntegrationStrings.Qrchik_PullFailed);
            }
            finally
            {
                IsPulling = false;
            }
        }
        private async Task LoadSetting()
        {
            Setting = await _apiClient.GetQrchikSetting();
        }
        /// <summary>
        /// Returns null when the setting is valid or inactive, and otherwise the message of the
        /// first failing rule, checked in this order: token, org id, host URL present, host URL
        /// format, optional WebSocket URL, then timeout. A PrechequeTimeout of 20 passes and 21
        /// fails.
        /// </summary>
        private string Validate()
        {
            if (Setting == null)
                return IntegrationStrings.Qrchik_SettingsNotLoaded;

            if (!Setting.IsActive)
                return null;

            if (string.IsNullOrWhiteSpace(Setting.Token))
                return IntegrationStrings.Qrchik_ApiKeyRequired;

            if (string.IsNullOrWhiteSpace(Setting.OrgId))
                return IntegrationStrings.Qrchik_OrgIdRequired;

            if (string.IsNullOrWhiteSpace(Setting.HostUrl))
                return IntegrationStrings.Qrchik_HostUrlRequired;

            if (!IsValidHttpUrl(Setting.HostUrl))
                return IntegrationStrings.Qrchik_HostUrlInvalid;

            if (!string.IsNullOrWhiteSpace(Setting.WebSocketUrl) &&
                !IsValidWebSocketUrl(Setting.WebSocketUrl))
                return IntegrationStrings.Qrchik_WsUrlInvalid;

            if (Setting.PrechequeTimeout < 0 || Setting.PrechequeTimeout > 20)
                return IntegrationStrings.Qrchik_TimeoutRange;

            return null;
        }

        /// <summary>
        /// Requires an absolute URL with an http or https scheme, so a host without a scheme, such
        /// as example.com, fails.
        /// </summary>
        private static bool IsValidHttpUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return false;
            return Uri.TryCreate(url, UriKind.Absolute, out var uri) &&
                   (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Accepts only absolute ws or wss URLs; Validate skips this check when the WebSocket URL
        /// is blank.
        /// </summary>
        private static bool IsValidWebSocketUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return false;
            return Uri.TryCreate(url, UriKind.Absolute, out var uri) &&
                   (uri.Scheme == "ws" || uri.Scheme == "wss");
        }

        public override Task ExecuteConfirmCommand()
        {
            // Closes the dialog successfully with no payload.
            CloseDialogOnSuccess(null);
            return Task.CompletedTask;
        }

        #endregion
    }
}
