/*
 * Tracks the signed-in waiter's order progress toward a percentage target fetched from the
 * worker-percent API. Progress reloads on SignalR order events for the current worker, on account
 * state changes and on worker shift changes, all through Load. Every change is announced through
 * WorkerProgressChanged on the UI dispatcher. Setting changes are passed on as
 * HeaderDisplayVisibilityChanged, and DisplayTitle reads the current setting. The constructor only
 * subscribes to events; LoadInitial runs the first load.
 */
using TelviDor.WPF.Command.Api;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Models.ViewModels;
using TelviDor.WPF.Services;
using TelviDor.WPF.State.Accounts;
using System;
using System.Threading.Tasks;
using TelviDor.WPF.Helpers;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.Domain.Entities;
using TelviDor.Shared.Extensions;
using TelviDor.API.Interfaces;

namespace TelviDor.WPF.Stores
{
    public class WorkerOrderProgressStore
    {
        private readonly IApplicationSettingService _applicationSettingService;
        private readonly IAccountStore _accountStore;
        private readonly IWorkerPercentApiService _workerPercentApiService;
        /// <summary>
        /// -1 stands for no signed-in account, and Load skips its work when it sees it.
        /// </summary>
        public int WorkerId => _accountStore.CurrentAccount == null ? -1 : _accountStore.CurrentAccount.Id;

        public bool DisplayTitle
        {
            get
            {
                // False while no application setting has been loaded.
                return _applicationSettingService.ApplicationSetting != null && _applicationSettingService.ApplicationSetting.HeaderDisplay == HeaderDisplay.Tilte;
            }
        }

        /// <summary>
        /// Null when the last successful load found an inactive setting, or after sign-out.
        /// </summary>
        public WorkerProgressViewModel WorkerProgressViewModel { get; private set; }

        public event Action WorkerProgressChanged;
        public event Action HeaderDisplayVisibilityChanged;

        public WorkerOrderProgressStore(IApplicationSettingService applicationSettingService,
                                        SignalRService signalRService,
                                        IAccountStore accountStore,
                                        IWorkerPercentApiService workerPercentApiService)
        {
            _applicationSettingService = applicationSettingService;
            _accountStore = accountStore;
            _workerPercentApiService = workerPercentApiService;

            signalRService.OrderCreatedOrUpdatedEvent += SignalRService_OrderCreatedOrUpdatedEvent;
            _accountStore.StateChanged += _accountStore_StateChanged;

            _applicationSettingService.SettingChanged += ApplicationSettingChanged;
            _accountStore.WorkerShiftChanged += _accountStore_WorkerShiftChanged;
        }

        private void _accountStore_WorkerShiftChanged()
        {
            _ = Task.Run(Load);
        }

        private void ApplicationSettingChanged()
        {
            HeaderDisplayVisibilityChanged?.Invoke();
        }

        private void SignalRService_OrderCreatedOrUpdatedEvent(OrderedProductDto orderedProductDto)
        {
            // Events with no worker, or for another worker, are ignored; for example, an event for
            // worker 7 does nothing while worker 5 is signed in.
            if (!orderedProductDto.WorkerId.HasValue || orderedProductDto.WorkerId.Value != WorkerId)
                return;

            _ = Task.Run(HandleOrderCreatedOrUpdatedEvent);
        }
        private async Task HandleOrderCreatedOrUpdatedEvent()
        {
            await Load();
        }

        public async Task LoadInitial()
        {
            await Load();
        }
        private async Task Load()
        {
            // Only a signed-in waiter loads progress.
            if (WorkerId == -1 || (_accountStore.CurrentAccount != null && _accountStore.CurrentAccount.WorkerType != WorkerType.Waiter))
                return;

            var resFromServer = await _workerPercentApiService.GetProgress(WorkerId);

            // On a failed response the previous view model stays and no change event is raised.
            if (!resFromServer.IsSuccess)
                return;

            if (!resFromServer.Value.Setting.IsActive)
            {
                WorkerProgressViewModel = null;
            }
            else
            {
                WorkerProgressViewModel = new WorkerProgressViewModel(resFromServer.Value.Setting.PercentageOrders,
                                                                      resFromServer.Value.CurrentProgress);
            }

            // Raised both when progress is replaced and when it is cleared.
            RaiseWorkerProgressChanged();
        }
        private void _accountStore_StateChanged()
        {
            // Any signed-in account schedules a reload, and Load then filters out accounts that
            // are not waiters.
            if (_accountStore.CurrentAccount != null)
            {
                _ = Task.Run(HandleOrderCreatedOrUpdatedEvent);
            }
            else if (_accountStore.CurrentAccount == null || (_accountStore.CurrentAccount.WorkerType != WorkerType.Waiter))
            {
                // Reached only on sign-out, since any non-null account takes the branch above.
                WorkerProgressViewModel = null;
                RaiseWorkerProgressChanged();
            }
        }
        private void RaiseWorkerProgressChanged()
        {
            // Invoke blocks the calling background thread until the handlers have run on the UI
            // thread.
            App.Current.Dispatcher.Invoke(() =>
            {
                WorkerProgressChanged?.Invoke();
            });
        }
    }
}
