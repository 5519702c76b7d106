/*
 * Keeps the list of accepted delivery, preorder and external take-away orders in step with server
 * pushes and staff actions. Load replaces the base class's _orders and _allOrders with the API's
 * current set. After that, four SignalRService events add, update or drop entries as orders
 * arrive, get paid, are cancelled or get a courier. Each view model gets commands wired back to
 * MakeOrderReady, CourierTakeOrder, CustomerTookOrder and Print; the first three confirm with a
 * message box, call the order API and report failures through the notification service. Most
 * lookups in _allOrders are taken under the shared _lock, and this class's direct changes to
 * _orders and _allOrders run through a dispatcher.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Events;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Extensions;
using TelviDor.WPF.Models;
using TelviDor.WPF.Models.ViewModels;
using TelviDor.WPF.Services;
using TelviDor.WPF.Services.Notification;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

namespace TelviDor.WPF.Stores
{
    public class AcceptedExternalOrderStore : ExternalOrderStoreBase, IDisposable
    {
        private readonly IUiDispatcher _uiDispatcher;
        private readonly SignalRService _signalRService;
        private readonly ILogger<AcceptedExternalOrderStore> _logger;
        private readonly INotificationService _notificationService;
        private readonly IPrintService _printService;
        private readonly IOrderApiService _orderApiService;
        /// <summary>
        /// Subscribes to the four SignalR events at construction, so pushes can arrive before Load
        /// has filled the lists; Dispose removes the same four handlers.
        /// </summary>
        public AcceptedExternalOrderStore(IUiDispatcher uiDispatcher, SignalRService signalRService, ILogger<AcceptedExternalOrderStore> logger, INotificationService notificationService, IDialogNavigationService dialogNavigationService, IPrintService printService, IOrderApiService orderApiService)
             : base(dialogNavigationService)
        {
            _uiDispatcher = uiDispatcher;
            _signalRService = signalRService;
            _logger = logger;
            _notificationService = notificationService;
            _printService = printService;
            _orderApiService = orderApiService;

            _signalRService.OrderCancelOrCompleteEvent += OrderCancelOrCompleteEventHandler;
            _signalRService.QuavonoOrderPayedEvent += QuavonoOrderPayedEventHandler;
            _signalRService.NewExternalOrder += HandleExternalOrder;
            _signalRService.CouirerAssignedEvent += CouirerAssignedEventHandler;
        }

        /// <summary>
        /// Drops every held order listed in the event once a courier is assigned. Matches are
        /// collected under _lock into a separate list, so the removal on the UI thread works from a
        /// snapshot. For OrdersIdList [5, 7] with only order 5 held, one view model is removed from
        /// both _orders and _allOrders. With no matches the dispatcher is not called at all.
        /// </summary>
        private void CouirerAssignedEventHandler(CourierAssignedEvent courierAssignedEvent)
        {
            List<ExternalOrderViewModel>? ordersToRemove = null;
            lock (_lock)
            {
                ordersToRemove = _allOrders.Where(t => courierAssignedEvent.OrdersIdList.Contains(t.Id)).ToList();
            }

            if (ordersToRemove.Count == 0)
                return;
            _uiDispatcher.Invoke(() =>
            {
                _orders.RemoveRange(ordersToRemove);
                foreach (var item in ordersToRemove)
                {
                    _allOrders.Remove(item);
                }
            });
        }

        /// <summary>
        /// Handles pushed orders whose Status is Accepted or any later enum value and whose type is
        /// delivery, preorder or external take-away; anything else is ignored.
        /// </summary>
        private void HandleExternalOrder(ExternalOrderDto externalOrder)
        {
            if (externalOrder.Status >= ExternalOrderStatus.Accepted && (externalOrder.OrderType == OrderType.Delivery || externalOrder.OrderType == OrderType.Preorder || externalOrder.OrderType == OrderType.ExternalTakeAway))
            {
                // An order already in _allOrders has its Total refreshed from the DTO. An unknown
                // one is added through the base class and given its commands. Both happen on the
                // UI thread.
                var order = _allOrders.FirstOrDefault(t => t.Id == externalOrder.Id);

                _uiDispatcher.Invoke(() =>
                {
                    if (order != null)
                    {
                        order!.Total = externalOrder.Total;
                        order!.CustomerAddress = order!.CustomerAddress;
                        order!.CustomerPhoneNumber = order!.CustomerPhoneNumber;
                    }
                    else
                    {
                        var vm = AddOrder(externalOrder);
                        AssignCommands(vm);
                    }
                });
            }
        }
        /// <summary>
        /// Marks a held order as paid. The lookup runs under _lock and returns early when the id is
        /// unknown; PaymentStatus is then set on the UI thread so bound views update there.
        /// </summary>
        private void QuavonoOrderPayedEventHandler(QuavonoOrderPayedResponse quavonoOrderPayedResponse)
        {
            ExternalOrderViewModel order;

            lock (_lock)
            {
                order = _allOrders.FirstOrDefault(t => t.Id == quavonoOrderPayedResponse.OrderId);

                if (order == null)
                    return;
            }

            _uiDispatcher.Invoke(() =>
            {
                order.PaymentStatus = ExternalPaymentStatus.Payed;
            });
        }
        /// <summary>
        /// Only cancellations remove the order here; a completion notice leaves the list untouched.
        /// </summary>
        private void OrderCancelOrCompleteEventHandler(CancelOrCompleteOrderRequest cancelOrCompleteOrderRequest)
        {
            if (cancelOrCompleteOrderRequest.IsCanceled)
            {
                RemoveOrder(cancelOrCompleteOrderRequest.OrderId);
            }
        }
        /// <summary>
        /// Replaces the whole list with the server's current set. View models are built and given
        /// commands under _lock into newOrders, and only then are both collections cleared and
        /// refilled in one dispatcher call. If the API throws, the exception propagates before
        /// anything is cleared.
        /// </summary>
        public async Task Load()
        {

            IEnumerable<ExternalOrderDto> ordersFromApi = await _orderApiService.GetDeliverOrdersWithoutCourierAndExternalTakeAway();

            List<ExternalOrderViewModel> newOrders = new List<ExternalOrderViewModel>();

            lock (_lock)
            {
                foreach (var order in ordersFromApi)
                {
                    var vm = AddOrder(order);
                    AssignCommands(vm);

                    newOrders.Add(vm);
                }
            }

            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                _allOrders.Clear();
                _orders.Clear();
                foreach (var item in newOrders)
                {
                    _orders.Add(item);
                    _allOrders.Add(item);
                }
            });
        }

        /// <summary>
        /// Asks for confirmation and, on Yes, tells the API the order is ready; answering No
        /// returns a failed Result with code -1 and makes no call. IsBusy is set for the duration.
        /// On success, Status becomes Cooked on the UI thread; on failure, the error code is mapped
        /// to a message and shown through the notification service. The response is returned either
        /// way, and the finally block clears IsBusy even when the API call throws.
        /// </summary>
        public async Task<Result> MakeOrderReady(ExternalOrderViewModel externalOrderViewModel)
        {
            MessageBoxResult makeOrderReady = MessageBox.Show($"Заказ под номером {externalOrderViewModel.OrderNumber} готов?", "Готовность заказа", MessageBoxButton.YesNo);

            if (makeOrderReady == MessageBoxResult.No)
                return Result.CreateFail(-1);

            externalOrderViewModel.IsBusy = true;

            try
            {
                var response = await _orderApiService.MakeOrderReady(externalOrderViewModel.Id);

                if (response.IsSuccess)
                {
                    _uiDispatcher.Invoke(() =>
                    {
                        externalOrderViewModel.Status = OrderStatus.Cooked;
                    });
                }
                else
                {
                    string errorMessage = ErrorContainer.GetErrorMessage(response.ErrorCode);
                    _notificationService.ShowNotificationWhenError(errorMessage, 5);
                }

                return response;
            }
            finally
            {
                _uiDispatcher.Invoke(() =>
                {
                    externalOrderViewModel.IsBusy = false;
                });
            }
        }
        /// <summary>
        /// Starts printing without awaiting it; SafeFireAndForget takes the running task so the
        /// command returns at once.
        /// </summary>
        private void Print(ExternalOrderViewModel externalOrderViewModel)
        {
            Task printTask = _printService.PrintOrder(externalOrderViewModel.Id);
            printTask.SafeFireAndForget();
        }
        /// <summary>
        /// Same confirm, busy and error flow as MakeOrderReady. The difference is that a successful
        /// hand-over to the courier removes the order from the store by id instead of changing its
        /// status.
        /// </summary>
        public async Task<Result> CourierTakeOrder(ExternalOrderViewModel externalOrderViewModel)
        {
            var result = MessageBox.Show("Вы отдаете текущий заказ курьеру?", "Заказ курьеру", MessageBoxButton.YesNo);

            if (result == MessageBoxResult.No)
                return Result.CreateFail(-1);


            externalOrderViewModel.IsBusy = true;

            try
            {
                var response = await _orderApiService.TakenByCourier(externalOrderViewModel.Id);

                if (response.IsSuccess)
                {
                    RemoveOrder(externalOrderViewModel.Id);
                }
                else
                {
                    string errorMessage = ErrorContainer.GetErrorMessage(response.ErrorCode);
                    _notificationService.ShowNotificationWhenError(errorMessage, 5);
                }
                return response;
            }
            finally
            {
                _uiDispatcher.Invoke(() =>
                {
                    externalOrderViewModel.IsBusy = false;
                });
            }
        }
        /// <summary>
        /// Customer pick-up counterpart of CourierTakeOrder. On Yes it reports TakenByCustomer and
        /// removes the order by id on success, otherwise shows the mapped error; No returns a
        /// failed Result with code -1.
        /// </summary>
        public async Task<Result> CustomerTookOrder(ExternalOrderViewModel externalOrderViewModel)
        {
            var result = MessageBox.Show("Вы отдаете текущий заказ клиенту?", "Заказ клиенту", MessageBoxButton.YesNo);

            if (result == MessageBoxResult.No)
                return Result.CreateFail(-1);

            externalOrderViewModel.IsBusy = true;

            try
            {
                Result response = await _orderApiService.TakenByCustomer(externalOrderViewModel.Id);

                if (response.IsSuccess)
                {
                    RemoveOrder(externalOrderViewModel.Id);
                }
                else
                {
                    _notificationService.ShowNotificationWhenError(ErrorContainer.GetErrorMessage(response.ErrorCode), 5);
                }

                return response;
            }
            finally
            {
                _uiDispatcher.Invoke(() =>
                {
                    externalOrderViewModel.IsBusy = false;
                });
            }
        }
        /// <summary>
        /// A null type clears the filter through ReFill; any other value keeps only orders of that
        /// OrderType via the base Filter.
        /// </summary>
        public void FilterOrders(OrderType? orderType)
        {
            if (orderType != null)
            {
                Filter(t => t.OrderType == orderType.Value);
            }
            else
            {
                ReFill();
            }
        }
        /// <summary>
        /// Wires each order's buttons back to this store. The async lambdas discard the returned
        /// Result, so command callers see only side effects: list changes, status updates and
        /// notifications.
        /// </summary>
        private void AssignCommands(ExternalOrderViewModel vm)
        {
            vm.TakenByCustomerCommand = new DelegateCommand<ExternalOrderViewModel>(async t => await CustomerTookOrder(t));
            vm.PrintCommand = new DelegateCommand<ExternalOrderViewModel>(Print);
            vm.CourierTakeOrderCommand = new DelegateCommand<ExternalOrderViewModel>(async t => await CourierTakeOrder(t));
            vm.OrderReadyCommand = new DelegateCommand<ExternalOrderViewModel>(async t => await MakeOrderReady(t));
        }

        /// <summary>
        /// Detaches the four SignalR handlers added in the constructor so this store stops
        /// receiving these pushes.
        /// </summary>
        public void Dispose()
        {
            _signalRService.OrderCancelOrCompleteEvent -= OrderCancelOrCompleteEventHandler;
            _signalRService.QuavonoOrderPayedEvent -= QuavonoOrderPayedEventHandler;
            _signalRService.NewExternalOrder -= HandleExternalOrder;
            _signalRService.CouirerAssignedEvent -= CouirerAssignedEventHandler;
        }
    }
}
