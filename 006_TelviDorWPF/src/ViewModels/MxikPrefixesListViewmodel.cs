/*
 * Shows MXIK prefixes fetched through the API client and lets the user start a server-side upload
 * that refreshes them. The constructor creates the empty bound collection and the commands, then
 * starts Load. LoadFromEvnovik shows a waiting dialog while UploadMxiks runs, reloads the list on
 * success or shows a notification on failure, and closes the dialog in every case.
 */
using TelviDor.API;
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Services;
using TelviDor.WPF.Services.Notification;
using TelviDor.WPF.Stores;
using TelviDor.WPF.ViewModels;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace TelviDor.WPF.ViewModels
{
    public class MxikPrefixesListViewmodel : ViewModelBase
    {
        private readonly IApiClient _apiClient;
        private readonly INotificationService _notificationService;
        private readonly IDialogNavigationService _dialogNavigationService;

        public ObservableCollection<MxikPrefix> Collection { get; set; }
        public System.Windows.Input.ICommand LoadFromWebEvnovikCommand { get; set; }
        public System.Windows.Input.ICommand NavigateBackCommand { get; set; }

        /// <summary>
        /// logoNavigationService is not stored in a field; only the back command's closure holds
        /// it.
        /// </summary>
        public MxikPrefixesListViewmodel(IApiClient apiClient, INotificationService notificationService, IDialogNavigationService dialogNavigationService, ILogoNavigationService logoNavigationService)
        {
            this._apiClient = apiClient;
            this._notificationService = notificationService;
            _dialogNavigationService = dialogNavigationService;
            Collection = new ObservableCollection<MxikPrefix>();

            // DelegateCommand takes a void action, so an exception from LoadFromEvnovik escapes the
            // async lambda unobserved.
            LoadFromWebEvnovikCommand = new DelegateCommand(async () => await LoadFromEvnovik());

            NavigateBackCommand = new DelegateCommand(() =>
            {
                logoNavigationService.Navigate();
            });

            // This call is not awaited, so construction finishes before any data arrives and the
            // list fills in later.
            Load();
        }
        public async Task Load()
        {
            var data = await _apiClient.GetMxikPrefix();
            // A null response leaves the current items in place.
            if (data != null)
            {
                // The bound collection is changed on the UI dispatcher. Clear followed by AddRange
                // replaces the whole list in one dispatched step.
                await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    Collection.Clear();
                    Collection.AddRange(data);
                });
            }
        }
        public async Task LoadFromEvnovik()
        {
            _dialogNavigationService.ShowDialog<WaitingViewModel>();
            try
            {
                // If the result is null, nothing is reloaded and no notification is shown, but the
                // dialog still closes.
                var result = await _apiClient.UploadMxiks();
                if (result != null)
                {
                    if (result.IsSuccess)
                    {
                        await Load();
                    }
                    else
                    {
                        _notificationService.ShowNotificationWhenError(result);
                    }
                }
            }
            finally
            {
                // Because this is in finally, the waiting dialog closes even when UploadMxiks or
                // Load throws.
                _dialogNavigationService.CloseDialog<ModalNavigationStore>();
            }
        }


    }
}
