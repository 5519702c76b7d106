/*
 * Backs a modal dialog that edits the order-complete settings held by the application setting
 * service and saves them when confirmed. The Collection property reads through to the service's
 * current settings on every access, while the cancel command only closes the modal.
 */
using TelviDor.API.Interfaces;
using TelviDor.Shared;
using TelviDor.WPF.Models;
using TelviDor.WPF.Services;
using TelviDor.WPF.Stores;
using Prism.Commands;
using Prism.Events;
using System;

namespace TelviDor.WPF.ViewModels
{
    public class OrderCompleteSettingViewModel : ViewModelBase
    {
        private readonly ModalNavigationStore _modalNavigationStore;
        private readonly IApplicationSettingService _applicationSettingService;
        public OrderCompleteSettingCollection Collection => _applicationSettingService.ApplicationSetting.OrderCompleteSettingCollection;
        public DelegateCommand ConfirmCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }
        public OrderCompleteSettingViewModel(ModalNavigationStore modalNavigationStore, 
            IApplicationSettingService applicationSettingService)
        {
            _modalNavigationStore = modalNavigationStore;
            _applicationSettingService = applicationSettingService;
            CancelCommand = new DelegateCommand(() => _modalNavigationStore.Close());
            ConfirmCommand = new DelegateCommand(ExecuteConfirmCommand);
        }
        private async void ExecuteConfirmCommand()
        {
            // The modal closes only after the awaited save finishes, so a save that throws leaves
            // it open.
            await _applicationSettingService.ChangeOrderCompleteSetting(Collection);
            _modalNavigationStore.Close();
        }
    }
}
