/*
 * Runs the list screen for takeaway and delivery orders, working on the orders collection owned by
 * TakeAwayAndDeliveryOrderStore rather than a private copy. The constructor binds to that
 * collection, builds the row commands and the type filter, and starts the store load. Row commands
 * call services inherited from the base class, then either update the order object in place,
 * remove it through the store, or reload the store. Create and open both hand off to a new
 * operation view model by placing it in the navigation store and then calling its NavigatedFrom.
 * Failures are shown as notifications or a message box, or they are only logged, depending on the
 * command.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Licensing;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using TelviDor.WPF.Extensions;
using TelviDor.WPF.Localization;
using TelviDor.WPF.Models;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Models.ViewModels;
using TelviDor.WPF.Services;
using TelviDor.WPF.Services.DeliveryAggregator;
using TelviDor.WPF.Stores;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CommonStrings = TelviDor.WPF.Localization.CommonStrings;
using MessageStrings = TelviDor.WPF.Localization.MessageStrings;

namespace TelviDor.WPF.ViewModels
{
    /// <summary>
    /// ViewModel for Take-Away and Delivery orders list
    /// Uses TakeAwayAndDeliveryOrder model
    /// </summary>
    public class TakeAwayAndDeliveryOrdersListViewModel : OrdersListViewModelBase<TakeAwayAndDeliveryOrder>
    {
        /// <summary>
        /// Invoked once for each create or open, so the result of each call becomes the current
        /// view in the navigation store.
        /// </summary>
        private readonly Func<TakeAwayAndDeliveryOrderOperationViewModel> _operationViewModelFactory;
        private readonly GlobalApplicationSettingStore _globalApplicationSettingStore;
        private readonly NavigationBarContentStore _navigationStore;
        private readonly IDeliveryAggregatorHandlerFactory _deliveryAggregatorHandlerFactory;
        private readonly TakeAwayAndDeliveryOrderStore _orderStore;

        /// <summary>
        /// Dependencies not kept in fields here, such as the logger and service provider, are only
        /// passed on or used through base members like _logger.
        /// </summary>
        public TakeAwayAndDeliveryOrdersListViewModel(
            Func<TakeAwayAndDeliveryOrderOperationViewModel> operationViewModelFactory,
            GlobalApplicationSettingStore globalApplicationSettingStore,
            NavigationBarContentStore navigationStore,
            IDeliveryAggregatorHandlerFactory deliveryAggregatorHandlerFactory,
            IServiceProvider serviceProvider,
            Microsoft.Extensions.Logging.ILogger<TakeAwayAndDeliveryOrdersListViewModel> logger,
            TakeAwayAndDeliveryOrderStore orderStore) : base(serviceProvider)
        {
            _operationViewModelFactory = operationViewModelFactory;
            _globalApplicationSettingStore = globalApplicationSettingStore;
            _navigationStore = navigationStore;
            _deliveryAggregatorHandlerFactory = deliveryAggregatorHandlerFactory;
            _orderStore = orderStore;

            // Bind to unified store's orders
            Orders = _orderStore.Orders;

            CreateNewOrderCommand = new DelegateCommand(ExecuteCreateNewOrderCommand);
            CancelOrderCommand = new DelegateCommand<TakeAwayAndDeliveryOrder>(async (o) => await ExecuteCancelOrderCommand(o));
            PrintOrderCommand = new DelegateCommand<TakeAwayAndDeliveryOrder>(async (o) => await ExecutePrintOrderCommand(o));
            MakeAsReadyCommand = new DelegateCommand<TakeAwayAndDeliveryOrder>(async (o) => await ExecuteMakeAsReadyCommand(o));
            OpenMoreActionCommand = new DelegateCommand<TakeAwayAndDeliveryOrder>(async (o) => await OpenMoreAction(o));
            AttachCourierCommand = new DelegateCommand<TakeAwayAndDeliveryOrder>(async (o) => await AttachCourier(o));
            ReorderDeliveryCommand = new DelegateCommand<TakeAwayAndDeliveryOrder>(async (o) => await ReorderDelivery(o));
            OpenDeliveryAggregatorCommand = new DelegateCommand<TakeAwayAndDeliveryOrder>(OpenDeliveryAggregator);

            // Initialize order types filter
            OrderTypes = new List<FilteredOrderType>
            {
                new FilteredOrderType(0, CommonStrings.All),
                new FilteredOrderType(1, CommonStrings.TakeAway),
                new FilteredOrderType(2, CommonStrings.Deliver)
            };
            // Assigning the backing field instead of the property means the setter's FilterOrders
            // callback does not run during construction. The list therefore starts on "All"
            // without any filter call.
            _selectedOrderType = OrderTypes.FirstOrDefault();

            // The Task from Initialize is not awaited, so the constructor returns before the store
            // has loaded. Orders fills in later through the bound collection.
            Initialize();
        }

        public DelegateCommand CreateNewOrderCommand { get; }
        public DelegateCommand<TakeAwayAndDeliveryOrder> CancelOrderCommand { get; }
        public DelegateCommand<TakeAwayAndDeliveryOrder> PrintOrderCommand { get; }
        public DelegateCommand<TakeAwayAndDeliveryOrder> MakeAsReadyCommand { get; }
        public DelegateCommand<TakeAwayAndDeliveryOrder> OpenMoreActionCommand { get; }
        public DelegateCommand<TakeAwayAndDeliveryOrder> AttachCourierCommand { get; }
        public DelegateCommand<TakeAwayAndDeliveryOrder> ReorderDeliveryCommand { get; }
        public DelegateCommand<TakeAwayAndDeliveryOrder> OpenDeliveryAggregatorCommand { get; }

        /// <summary>
        /// Filter selection. The setter's callback runs FilterOrders only when SetProperty sees a
        /// different value, so picking the same entry again does not filter again.
        /// </summary>
        private FilteredOrderType _selectedOrderType;
        public IEnumerable<FilteredOrderType> OrderTypes { get; set; }
        public FilteredOrderType SelectedOrderType
        {
            get => _selectedOrderType;
            set => SetProperty(ref _selectedOrderType, value, () => FilterOrders());
        }

        /// <summary>
        /// Read from the settings store each time it is accessed. This class raises no change
        /// notification for it.
        /// </summary>
        public bool EnableAssignCourier => _globalApplicationSettingStore.FeautreEnabled(Feature.AssignCourier);

        /// <summary>
        /// Passes the order from GetInitial. The operation view model keeps order type selection
        /// unlocked and clears SelectedOrderType when the order is null or IsInitial is true.
        /// </summary>
        private void ExecuteCreateNewOrderCommand()
        {
            var operationVm = _operationViewModelFactory.Invoke();
            _navigationStore.CurrentViewModel = operationVm;
            operationVm.NavigatedFrom(new FromOrderViewModel<TakeAwayAndDeliveryOrder>(
                TakeAwayAndDeliveryOrder.GetInitial(),
                this));
        }

        /// <summary>
        /// The store load is the whole initialization. OpenMoreAction calls this method again as a
        /// way to reload the list.
        /// </summary>
        public async override Task Initialize()
        {
            if (_orderStore != null)
                await _orderStore.LoadAsync();
        }

        /// <summary>
        /// The item's Value is cast straight to OrderType, so the values 1 and 2 given in the
        /// constructor must match that enum's numbers. For example, Value 2 becomes (OrderType)2.
        /// Value 0 becomes null, which is passed to the store to mean no type filter.
        /// </summary>
        private void FilterOrders()
        {
            if (_selectedOrderType == null)
                return;

            OrderType? filterType = _selectedOrderType.Value == 0
                ? null
                : (OrderType)_selectedOrderType.Value;

            _orderStore.FilterByOrderType(filterType);
        }

        /// <summary>
        /// An existing order usually has IsInitial false, so the operation view model loads its
        /// type and locks it. CanChangeOrderType becomes false and the type commands are disabled.
        /// </summary>
        protected override void OnOrderControlClick(TakeAwayAndDeliveryOrder model)
        {
            var operationVm = _operationViewModelFactory.Invoke();
            _navigationStore.CurrentViewModel = operationVm;
            operationVm.NavigatedFrom(new FromOrderViewModel<TakeAwayAndDeliveryOrder>(model, this));
        }

        /// <summary>
        /// Does nothing for non-takeaway orders. On success, Status and IsOrderReady are set
        /// through the Dispatcher so that bound UI sees the change on the UI thread. On failure, a
        /// blocking message box shows the text ErrorContainer maps from the error code.
        /// </summary>
        private async Task ExecuteMakeAsReadyCommand(TakeAwayAndDeliveryOrder order)
        {
            if (!order.IsTakeAway) return;

            var result = await _orderOperationService.MakeOrderReady(order.OrderId);
            if (result.IsSuccess)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    order.Status = OrderStatus.Ready;
                    order.IsOrderReady = true;
                });
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(ErrorContainer.GetErrorMessage(result.ErrorCode));
            }
        }

        /// <summary>
        /// A null result or a failed result leaves Printed unchanged and shows nothing.
        /// </summary>
        private async Task ExecutePrintOrderCommand(TakeAwayAndDeliveryOrder order)
        {
            var result = await _orderPrintService.PrintPreCheque(order.OrderId);
            if (result is not null && result.IsSuccess)
            {
                Application.Current.Dispatcher.Invoke(() => order.Printed = true);
            }
        }

        /// <summary>
        /// Null from HandleRequest is replaced by a new Result, so the checks below never touch
        /// null. The order leaves the store only on success. A failure whose ErrorCode is None
        /// shows no notification.
        /// </summary>
        private async Task ExecuteCancelOrderCommand(TakeAwayAndDeliveryOrder order)
        {
            var result = await HandleRequest(async () => await _orderOperationService.CancelOrder(order));
            result ??= new Result();

            if (result.IsSuccess)
            {
                _orderStore.RemoveOrder(order);
            }
            else if (result.ErrorCode != ResultErrorCode.None)
            {
                _notificationService.ShowNotificationWhenError(result);
            }
        }

        /// <summary>
        /// Status becomes Ready only when the dialog reports success, and this is set without the
        /// Dispatcher. The store is reloaded whatever the dialog result.
        /// </summary>
        private async Task OpenMoreAction(TakeAwayAndDeliveryOrder order)
        {
            if (!order.CanOpenMoreAction) return;

            var param = new ExternalOrderActionsModalViewModelParam()
            {
                Order = new ExternalOrderViewModel(order)
            };

            var dialogParameter = await _dialogNavigationService.ShowDialogAsync<ExternalOrderActionsModalViewModel, ExternalOrderActionsModalViewModelParam>(param);
            if (dialogParameter.IsSuccess)
            {
                order.Status = OrderStatus.Ready;
            }
            await Initialize();
        }

        /// <summary>
        /// Delivery orders only. The address and phone checks and a canceled courier choice both
        /// return before the waiting dialog opens. Once the waiting dialog is shown, every exit
        /// goes through finally, including the early return on API failure, so the dialog is always
        /// closed. CourierName changes only after the API reports success.
        /// </summary>
        private async Task AttachCourier(TakeAwayAndDeliveryOrder order)
        {
            if (!order.IsDeliver) return;

            if (string.IsNullOrEmpty(order.CustomerAddress) || string.IsNullOrEmpty(order.CustomerPhoneNumber))
            {
                _notificationService.ShowNotificationWhenError(MessageStrings.Error_UnableAssignDeliverOrderCustomerOrAddressEmpty, displaySeconds: 5);
                return;
            }

            var operationResult = await _dialogNavigationService.ShowDialogAsync<SelectCourierViewModel, CourierDto>();
            if (!operationResult.IsSuccess) return;

            try
            {
                _dialogNavigationService.ShowDialog<WaitingViewModel>();

                var attachResult = await _orderApiService.AttachOrdersToCourier(new AttachingOrderToCourierRequest
                {
                    CourierId = operationResult.Value.Id,
                    OrderIds = [order.OrderId]
                });

                if (!attachResult.IsSuccess)
                {
                    _notificationService.ShowNotificationWhenError(ErrorContainer.GetErrorMessage(attachResult.ErrorCode), displaySeconds: 5);
                    return;
                }

                await Application.Current.Dispatcher.InvokeAsync(() => order.CourierName = operationResult.Value.Name);
            }
            catch (Exception)
            {
                _notificationService.ShowNotificationWhenError(CommonStrings.SomethingWentWrong, displaySeconds: 5);
            }
            finally
            {
                _dialogNavigationService.CloseDialog<ModalNavigationStore>();
            }
        }

        /// <summary>
        /// Returns quietly for non-delivery orders, orders with no aggregator, or orders the
        /// handler will not reorder. Exceptions from picking the handler or from the call are
        /// logged and shown as a generic error. A failed result is shown through the notification
        /// service.
        /// </summary>
        private async Task ReorderDelivery(TakeAwayAndDeliveryOrder order)
        {
            if (!order.IsDeliver || order.DeliveryAggregator == null) return;

            try
            {
                var handler = _deliveryAggregatorHandlerFactory.GetHandler(order);
                if (!handler.CanReorder(order)) return;

                var result = await handler.ReorderAsync(order.OrderId);

                if (!result.IsSuccess)
                {
                    _notificationService.ShowNotificationWhenError(result);
                }
            }
            catch (Exception exp)
            {
                _logger.LogError(exp, "Something went wrong while reordering delivery");
                _notificationService.ShowNotificationWhenError(CommonStrings.SomethingWentWrong, displaySeconds: 5);
            }
        }

        /// <summary>
        /// Synchronous, and it reuses ReorderDelivery's guards. If the handler says no detail can
        /// be shown, nothing happens. An exception here is only logged and the user sees no
        /// notification.
        /// </summary>
        private void OpenDeliveryAggregator(TakeAwayAndDeliveryOrder order)
        {
            if (!order.IsDeliver || order.DeliveryAggregator == null) return;

            try
            {
                var handler = _deliveryAggregatorHandlerFactory.GetHandler(order);
                if (handler.CanShowDetail(order))
                {
                    handler.OpenDetailView(order.OrderId);
                }
            }
            catch (Exception exp)
            {
                _logger.LogError(exp, "Failed to open delivery aggregator detail view");
            }
        }

        /// <summary>
        /// Removal goes through the shared store so that every view bound to Orders sees it.
        /// </summary>
        protected override void RemoveOrder(TakeAwayAndDeliveryOrder order)
        {
            _orderStore.RemoveOrder(order);
        }

        /// <summary>
        /// Overrides disposal with an empty body that does not call base.Dispose.
        /// </summary>
        public override void Dispose()
        {
        }
    }

    /// <summary>
    /// Pairs an int code with a display title for the filter list. 0 stands for all types, and any
    /// other value is cast to OrderType in FilterOrders.
    /// </summary>
    public class FilteredOrderType
    {
        public FilteredOrderType(int value, string title)
        {
            Title = title;
            Value = value;
        }

        public string Title { get; set; }
        public int Value { get; set; }
    }
}
