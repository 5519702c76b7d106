/*
 * Shows a QR payment in a modal dialog. On construction it asks the API client for payment data
 * and exposes the QR URL, a link and any error message as bindable properties. The request runs
 * asynchronously, and its outcome is applied through the WPF dispatcher so property changes happen
 * on the UI thread. IsLoading is cleared in a finally block whether or not the request succeeded.
 * OpenLinkCommand passes the loaded link to the operating system shell.
 */
using TelviDor.API;
using Prism.Commands;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using TelviDor.API.Interfaces;
using TelviDor.Shared.Responses;
using TelviDor.WPF.Stores;

namespace TelviDor.WPF.ViewModels
{
    public class EvnovikQrPaymentModalViewModel : ItemDialogViewModelBase<Object>
    {
        private readonly IApiClient _apiClient;

        /// <summary>
        /// Starts true because loading begins in the constructor; only the finally block in
        /// LoadInitial sets it to false.
        /// </summary>
        private Boolean _isLoading = true;

        public Boolean IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        private String _qrUrl;

        public String QrUrl
        {
            get => _qrUrl;
            set => SetProperty(ref _qrUrl, value);
        }

        private String _link;

        public String Link
        {
            get => _link;
            set => SetProperty(ref _link, value);
        }

        private String _errorMessage;

        public String ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        public ICommand OpenLinkCommand { get; set; }

        public EvnovikQrPaymentModalViewModel(ModalNavigationStore modalNavigationStore, IApiClient apiClient) : base(modalNavigationStore)
        {
            OpenLinkCommand = new DelegateCommand(OpenLink);

            _apiClient = apiClient;

            // Starts loading as soon as the dialog is built; the task is not awaited, so the
            // constructor returns before the data arrives.
            LoadInitial();
        }

        private void OpenLink()
        {
            // There is nothing to open until LoadInitial has stored a non-blank link.
            if (String.IsNullOrWhiteSpace(Link)) return;

            try
            {
                // UseShellExecute makes the shell open the link with its default handler instead
                // of treating it as an executable path.
                var p = new ProcessStartInfo(Link) { UseShellExecute = true };

                Process.Start(p);
            }
            catch (Exception)
            {
            }
        }

        private async Task LoadInitial()
        {
            try
            {
                var result = await _apiClient.GetEvnovikQrPaymentData();

                // Setters raise change notifications for bindings, so the result is applied on the
                // UI dispatcher.
                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    // On success both QrUrl and Link are filled. A null result gets a fixed
                    // message, and a failed one is translated from its ErrorCode.
                    if (result != null && result.IsSuccess)
                    {
                        QrUrl = result.Value.Url;

                        Link = result.Value.Link;
                    }
                    else if (result == null)
                    {
                        ErrorMessage = "Failed to load payment data.";
                    }
                    else
                    {
                        ErrorMessage = Models.ErrorContainer.GetErrorMessage(result.ErrorCode);
                    }
                });
            }
            finally
            {
                // Runs even when the API call throws, so the loading indicator is cleared; it is
                // dispatched for the same UI-thread reason.
                await Application.Current.Dispatcher.InvokeAsync(() => IsLoading = false);
            }
        }
    }
}
