/*
 * Drives a command menu for one service item in a cart: cancelling or restoring the service after
 * a yes/no prompt, and opening the time-limit, modification and interval sub-dialogs. Each
 * sub-dialog is resolved fresh from the service provider and shown in place of this one. When it
 * closes, its result is wrapped in a ServiceItemCommandsDialogParam and this dialog closes with
 * that, so the caller receives a single result. OnDialogOpen must run before any command, because
 * the commands and the Can properties read the cart it stores.
 */
using TelviDor.WPF.Models.ViewModels;
using TelviDor.WPF.Services;
using TelviDor.WPF.State.Accounts;
using TelviDor.WPF.Stores;
using Microsoft.Extensions.DependencyInjection;
using Prism.Commands;
using System;
using System.Windows;
using System.Windows.Input;

namespace TelviDor.WPF.ViewModels
{
    public class ServiceItemCommandsDialogViewModel : ItemDialogViewModelBase<ServiceItemCommandsDialogParam>
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly IAccountStore _accountStore;
        /// <summary>
        /// Current instance of each sub-dialog, kept so its DialogClosed handler can be detached
        /// when it closes or is replaced by a reopen.
        /// </summary>
        private SelectTariffModificationViewModel _selectTariffModificationViewModel;
        private ManageServiceItemInvervalViewModel _serviceItemManagingViewModel;
        private ServiceTimeLimitViewModel _timeLimitViewModel;
        private CartStoreBase _cart;

        public ICommand OpenTimeLimitCommand { get; }
        public ICommand OpenSelectModificationCommand { get; }
        public ICommand OpenIntervalManagingViewCommand { get; }
        public ICommand CancelServiceCommand { get; set; }
        public ICommand RestoreServiceCommand { get; set; }
        /// <summary>
        /// Requires the account's permission, a cart, a service not yet canceled and a positive Id;
        /// for example, a service with Id 0 can be neither canceled nor restored.
        /// </summary>
        public bool CanCancelService => _accountStore.CurrentAccount.CanCancelOrRestoreService && _cart != null
            && !_cart.Service.IsCanceled && _cart.Service.Id > 0;
        /// <summary>
        /// Same checks as CanCancelService with the IsCanceled test inverted, so at most one of the
        /// two is true.
        /// </summary>
        public bool CanRestoreService => _accountStore.CurrentAccount.CanCancelOrRestoreService && _cart != null
            && _cart.Service.IsCanceled && _cart.Service.Id > 0;

        public ServiceItemCommandsDialogViewModel(
            ModalNavigationStore storeBase,
            IServiceProvider serviceProvider,
            IAccountStore accountStore)
            : base(storeBase)
        {
            _serviceProvider = serviceProvider;
            _accountStore = accountStore;

            // Each sub-dialog receives the cart stored by OnDialogOpen, except the modification
            // dialog, which gets only the cart's service item.
            OpenTimeLimitCommand = new DelegateCommand(() =>
            {
                OpenDialog<ServiceTimeLimitViewModel, ServiceTimeLimitViewModelParam>(ref _timeLimitViewModel,
                    param => new ServiceTimeLimitViewModelParam { Cart = _cart },
                    vm => vm.DialogClosed += ServiceTimeLimitViewModelDialogClosed);
            });

            OpenSelectModificationCommand = new DelegateCommand(() =>
            {
                OpenDialog<SelectTariffModificationViewModel, TariffModificationParam>(ref _selectTariffModificationViewModel,
                    param => new TariffModificationParam { ServiceItemViewModel = _cart.Service },
                    vm => vm.DialogClosed += TariffModifcationDialogClosed);
            });

            OpenIntervalManagingViewCommand = new DelegateCommand(() =>
            {
                OpenDialog<ManageServiceItemInvervalViewModel, ManagingIntervalParam>(ref _serviceItemManagingViewModel,
                    param => new ManagingIntervalParam { Cart = _cart },
                    vm => vm.DialogClosed += ServiceItemManagingViewModel_DialogClosed);
            });

            CancelServiceCommand = new DelegateCommand(CancelService);
            RestoreServiceCommand = new DelegateCommand(RestoreService);
        }

        private void RestoreService()
        {
            // Answering No leaves this dialog open; Yes closes it as a success whose only set flag
            // is Restore.
            if (MessageBox.Show(Properties.Resources.Question_RestoreService, Properties.Resources.Restoring, MessageBoxButton.YesNo) == MessageBoxResult.No)
                return;

            CloseDialog(new ModelDialogParameter<ServiceItemCommandsDialogParam>
            {
                IsSuccess = true,
                Value = new ServiceItemCommandsDialogParam
                {
                    Restore = true,
                }
            });
        }

        private void CancelService()
        {
            // Same flow as RestoreService, but the result carries Cancel instead.
            if (MessageBox.Show(Properties.Resources.Question_CancelService, Properties.Resources.Cancel, MessageBoxButton.YesNo) == MessageBoxResult.No)
                return;

            CloseDialog(new ModelDialogParameter<ServiceItemCommandsDialogParam>
            {
                IsSuccess = true,
                Value = new ServiceItemCommandsDialogParam
                {
                    Cancel = true,
                }
            });
        }

        /// <summary>
        /// The ref parameter lets the helper store the new instance in the caller's field, which
        /// the close handlers later use to detach themselves.
        /// </summary>
        private void OpenDialog<TViewModel, TParam>(ref TViewModel viewModel,
            Func<object, TParam> paramFactory,
            Action<TViewModel> attachEvents)
            where TViewModel : ViewModelBase, IModal<TParam>
        {
            // Detaches the handler from a previous instance, so that instance no longer reaches
            // this dialog's close handlers.
            if (viewModel != null)
            {
                Unsubscribe(viewModel);
            }

            // A new instance is resolved on every open; GetRequiredService throws if the type is
            // not registered.
            viewModel = _serviceProvider.GetRequiredService<TViewModel>();
            // The parameter factories ignore their argument, so null is passed. The dialog is
            // initialised before its handler is attached and before it becomes the modal store's
            // current view.
            viewModel.OnDialogOpen(paramFactory(null));
            attachEvents(viewModel);
            _storeBase.CurrentViewModel = viewModel;
        }

        private void Unsubscribe<TViewModel>(TViewModel viewModel)
        {
            // Types other than the three sub-dialogs fall through with nothing detached.
            switch (viewModel)
            {
                case ManageServiceItemInvervalViewModel m:
                    m.DialogClosed -= ServiceItemManagingViewModel_DialogClosed;
                    break;

                case SelectTariffModificationViewModel s:
                    s.DialogClosed -= TariffModifcationDialogClosed;
                    break;

                case ServiceTimeLimitViewModel t:
                    t.DialogClosed -= ServiceTimeLimitViewModelDialogClosed;
                    break;
            }
        }

        private void ServiceItemManagingViewModel_DialogClosed(ModelDialogParameter<ManagingIntervalParam> modelDialogParameter)
        {
            // IsSuccess is passed through, so a sub-dialog that closes without success also closes
            // this one without success; a null Value yields null Intervals.
            CloseDialog(new ModelDialogParameter<ServiceItemCommandsDialogParam>
            {
                IsSuccess = modelDialogParameter.IsSuccess,
                Value = new ServiceItemCommandsDialogParam
                {
                    Intervals = modelDialogParameter.Value?.Intervals,
                }
            });

            // Detached after closing, through the field that OpenDialog set to the instance that
            // raised the event.
            _serviceItemManagingViewModel.DialogClosed -= ServiceItemManagingViewModel_DialogClosed;
        }

        private void TariffModifcationDialogClosed(ModelDialogParameter<TariffModificationParam> modelDialogParameter)
        {
            CloseDialog(new ModelDialogParameter<ServiceItemCommandsDialogParam>
            {
                IsSuccess = modelDialogParameter.IsSuccess,
                Value = new ServiceItemCommandsDialogParam
                {
                    TariffModification = modelDialogParameter.Value?.TariffModification,
                }
            });

            _selectTariffModificationViewModel.DialogClosed -= TariffModifcationDialogClosed;
        }

        private void ServiceTimeLimitViewModelDialogClosed(ModelDialogParameter<ServiceTimeLimitViewModelParam> dialogParameter)
        {
            // IsTimeLimit is set whatever the outcome, which marks the result as a time-limit one
            // even when TimeLimit is null; with no Value the stop flag is false.
            CloseDialog(new ModelDialogParameter<ServiceItemCommandsDialogParam>
            {
                IsSuccess = dialogParameter.IsSuccess,
                Value = new ServiceItemCommandsDialogParam()
                {
                    IsTimeLimit = true,
                    TimeLimit = dialogParameter.Value?.TimeLimitResult,
                    StopTimeLimitByCurrentTime = dialogParameter.Value != null && dialogParameter.Value.StopTimeByCurrentTime,
                }
            });

            _timeLimitViewModel.DialogClosed -= ServiceTimeLimitViewModelDialogClosed;
        }

        public override void OnDialogOpen(ServiceItemCommandsDialogParam model)
        {
            _cart = model.Cart;

            // The Can properties are computed, so their change is raised by hand once the cart is
            // known.
            OnPropertyChanged(nameof(CanCancelService));
            OnPropertyChanged(nameof(CanRestoreService));
        }

    }
}
