/*
 * Base view model for order lists. It holds the services, exposes permission flags read from the
 * current account, and keeps the Orders collection that derived lists fill in Initialize.
 * Selecting an order first makes sure a global shift is open, creating one after a Yes/No prompt
 * if needed. Only then does it call OnOrderControlClick on the UI thread. The completion handlers
 * remove finished orders from Orders, or for certain Regos error codes show a confirmation dialog
 * that may remove them.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Shared;
using TelviDor.Shared.Responses;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Models;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Properties;
using TelviDor.WPF.Services;
using TelviDor.WPF.State.Accounts;
using TelviDor.WPF.Stores;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using OrderBase = TelviDor.WPF.Models.Infrastructure.OrderBase;

namespace TelviDor.WPF.ViewModels
{
    public class OrdersListViewModelBase<TModel> : ViewModelBase where TModel : OrderBase, new()
    {
        protected readonly NavigationStoreBase _navigationStore;
        private readonly IDialogNavigationService _dialogNavigationService;
        private readonly IApplicationSettingService _applicationSettingService;
        protected readonly IServiceProvider _serviceProvider;
        protected readonly IOrderApiService _orderApiService;
        protected readonly IAccountStore _accountStore;
        protected readonly IShiftApiService _shiftApiService;
        private ObservableCollection<TModel> _orders;

        public ObservableCollection<TModel> Orders
        {
            get { return _orders; }
            set { SetProperty(ref _orders, value); }
        }

        /// <summary>
        /// Each permission is read from CurrentAccount every time it is requested, so it reflects
        /// the account that is current at that moment.
        /// </summary>
        public bool CanPrintOrder => _accountStore.CurrentAccount.CanPrintOrder;

        public bool CanCancelOrder => _accountStore.CurrentAccount.CanCancelOrder;

        public bool CanCompleteOrder => _accountStore.CurrentAccount.CanCompleteOrder;

        public bool CanMakeOnTheWay => _accountStore.CurrentAccount.CanMakeOnTheWay;

        public bool AskConfirmation { get; }
        public bool MustSuccessRegos { get; }

        public DelegateCommand<TModel> OrderSelectedCommand { get; set; }

        public OrdersListViewModelBase(
            NavigationStoreBase navigationStore,
            IDialogNavigationService dialogNavigationService,
            IApplicationSettingService applicationSettingService,
            IServiceProvider serviceProvider,
            IOrderApiService orderApiService,
            IAccountStore accountStore,
            IShiftApiService shiftApiService)
        {
            _navigationStore = navigationStore;
            _dialogNavigationService = dialogNavigationService;
            _applicationSettingService = applicationSettingService;
            _serviceProvider = serviceProvider;
            _orderApiService = orderApiService;
            _accountStore = accountStore;
            _shiftApiService = shiftApiService;
            // This is the inverse of the CompleteOrderWithoutConfirmation setting.
            AskConfirmation = !applicationSettingService.ApplicationSetting.CompleteOrderWithoutConfirmation;
            MustSuccessRegos = applicationSettingService.ApplicationSetting.ShowOrderCompleteConfirmViewAfterRegosFailed;
            OrderSelectedCommand = new DelegateCommand<TModel>(ExecuteOrderSelectedCommand);
            // The virtual Initialize runs on the thread pool, after the base constructor's fields
            // are set.
            Task.Run(Initialize);
        }

        private void ExecuteOrderSelectedCommand(TModel obj)
        {
            // The shift check runs in the background. The click handler is marshalled back to the
            // dispatcher because derived handlers work with UI-bound state.
            Task.Run(async () => await ValidateShift()).ContinueWith((t) =>
            {
                if (t.Result)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() => OnOrderControlClick(obj));
                }
            });
        }

        protected virtual Task Initialize()
        {
            return Task.CompletedTask;
        }

        protected virtual void OnOrderControlClick(TModel model)
        {
        }

        /// <summary>
        /// For SomeProductsDontHaveIcpsOrBarCode, the message is prefixed with the text from
        /// ErrorContainer. The ConfirmCloseOrderViewModel dialog opens only when RegosError holds.
        /// If the user confirms, the order whose id comes back in the tuple is removed from Orders.
        /// </summary>
        protected virtual void HandleCompletedOrderWhenError(Result<OrderDtoResponse> result)
        {
            string message = result.Message;
            if(result.ErrorCode == Constants.SomeProductsDontHaveIcpsOrBarCode)
            {
                message = ErrorContainer.GetErrorMessage(result.ErrorCode) + "\n" + result.Message;
            }

            if (RegosError(result.ErrorCode))
            {
                _dialogNavigationService.ShowDialog<ConfirmCloseOrderViewModel, (string, int)>((message, result.Value.OrderId), callback =>
                {
                    if (callback.IsSuccess)
                    {
                        var order = Orders.FirstOrDefault(x => x.OrderId == callback.Value.Item2);
                        System.Windows.Application.Current.Dispatcher.Invoke(() => Orders.Remove(order));
                    }
                });
            }
        }

        /// <summary>
        /// An order that completed but still carries a Regos-type error code stays in the list.
        /// Otherwise the matching order is removed on the UI thread.
        /// </summary>
        protected virtual void HandleCompltedOrderWhenSuccess(Result<OrderDtoResponse> result)
        {
            if (RegosError(result.ErrorCode))
            {
                return;
            }

            var order = Orders.FirstOrDefault(x => x.OrderId == result.Value.OrderId);
            System.Windows.Application.Current.Dispatcher.Invoke(() => Orders.Remove(order));
        }

        /// <summary>
        /// True only when ShowOrderCompleteConfirmViewAfterRegosFailed is on and the code is one of
        /// the three listed. With the setting off, it always gives false.
        /// </summary>
        private bool RegosError(int errorCode)
        {
            return _applicationSettingService.ApplicationSetting.ShowOrderCompleteConfirmViewAfterRegosFailed &&
                (
                    errorCode == Constants.SomeProductsDontHaveIcpsOrBarCode
                || errorCode == Constants.OrderItemLabelEmptyOrNotEnougthException
                || errorCode == Constants.RegosError
                );
        }

        /// <summary>
        /// Returns true straight away when a global shift exists. Otherwise No returns false, and
        /// Yes creates a shift stamped with the current time and the current account as creator. On
        /// failure it shows a message and returns false. On success it stores the new shift in the
        /// account store, so later selections skip the prompt.
        /// </summary>
        private async Task<bool> ValidateShift()
        {
            if (_accountStore.HasGlobalShift == false)
            {
                var msg = System.Windows.MessageBox.Show(Resources.ShiftIsNotOpenOpenIt, Resources.Shift, MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (msg == MessageBoxResult.No)
                {
                    return false;
                }

                var result = await _shiftApiService.CreateGlobalShift(new Shared.Request.CreateShiftModel()
                {
                    Created = DateTime.Now,
                    WorkerCreatedId = _accountStore.CurrentAccount.Id,
                });

                if (result.IsSuccess == false)
                {
                    System.Windows.Forms.MessageBox.Show(Resources.FailedToOpenShift);
                    return false;
                }

                _accountStore.GlobalShift = result.Value;
            }

            return true;
        }

    }
}
