/*
 * Shows the open multi-orders as a list of MultiOrder items and lets the operator act on them.
 * Initialize loads the current global shift and the orders from the API into Orders, with a
 * placeholder item marked IsInitial at index 0. Two SignalR events add or update items while the
 * view is open, and the per-order commands call the order APIs and change the affected item only
 * after the server reports success. Every change to Orders goes through the WPF dispatcher, so the
 * collection can be touched from background code. Handlers attached in the constructor stay
 * attached until Dispose is called.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using TelviDor.WPF.Commands;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Services;
using TelviDor.WPF.Stores;
using Microsoft.Extensions.DependencyInjection;
using Notification.Wpf;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Service = TelviDor.WPF.Services.Notification;
using Constants = TelviDor.Shared.Constants;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.State.Accounts;
using TelviDor.WPF.Services.Notification;
using TelviDor.WPF.Properties;

namespace TelviDor.WPF.ViewModels
{
    /// <summary>
    /// Orders, _accountStore, _navigationStore, _serviceProvider, _orderApiService and
    /// _shiftApiService are used here but declared in OrdersListViewModelBase, which receives them
    /// through the base constructor call.
    /// </summary>
    public class MultiOrdersListViewModel : OrdersListViewModelBase<MultiOrder>
    {
        private readonly SignalRService _signalRService;
        private readonly KeyDownUpStore _keyDownUpStore;
        private readonly IDialogNavigationService _dialogNavigationService;
        /// <summary>
        /// Fast completion and cancellation go through this V2 service, while loading, the ready
        /// flag and the on-the-way status use the base _orderApiService.
        /// </summary>
        private readonly IOrderApiV2Service _orderApiV2Service;

        private readonly IPrintService _printService;
        private readonly INotificationService _notificationService;

        public DelegateCommand<MultiOrder> CancelOrderCommand { get; set; }
        public DelegateCommand<MultiOrder> FastCompleteOrderCommand { get; set; }
        public DelegateCommand<MultiOrder> PrintOrderCommand { get; set; }
        public DelegateCommand<MultiOrder> MakeAsReadyCommand { get; set; }
        public DelegateCommand<MultiOrder> MakeOrderOnTheWayCommand { get; set; }
        public DelegateCommand<MultiOrder> OrderSelected { get; set; }

        /// <summary>
        /// Each async command is built from an async lambda passed as an Action, so Execute returns
        /// at the first await and does not wait for the API call to finish.
        /// </summary>
        public MultiOrdersListViewModel(MultiOrderNavigationStore navigationStore, SignalRService signalRService,
             KeyDownUpStore keyDownUpStore, IDialogNavigationService dialogNavigationService,
            IServiceProvider serviceProvider, IOrderApiService orderApiService, IOrderApiV2Service orderApiV2Service,
            IAccountStore accountStore, IPrintService printService, IShiftApiService shiftApiService, IApplicationSettingService applicationSettingService, INotificationService notificationService)
            : base(navigationStore, dialogNavigationService, applicationSettingService, serviceProvider, orderApiService, accountStore, shiftApiService)
        {
            MakeOrderOnTheWayCommand = new DelegateCommand<MultiOrder>(async (order) => await ExecuteMakeOrderOnTheWayCommand(order));

            CancelOrderCommand = new DelegateCommand<MultiOrder>(async (order) => await ExecuteCancelOrderCommand(order));

            FastCompleteOrderCommand = new DelegateCommand<MultiOrder>(async (order) => await ExecuteFastCompleteOrderCommand(order));

            PrintOrderCommand = new DelegateCommand<MultiOrder>(async (order) => await ExecutePrintOrderCommand(order));

            MakeAsReadyCommand = new DelegateCommand<MultiOrder>(async (order) => await ExecuteMakeAsReadyCommand(order));

            OrderSelected = new DelegateCommand<MultiOrder>(ExecuteOrderSelected);

            _signalRService = signalRService;
            _keyDownUpStore = keyDownUpStore;
            _dialogNavigationService = dialogNavigationService;
            _orderApiV2Service = orderApiV2Service;
            _printService = printService;
            _notificationService = notificationService;

            // These subscriptions keep this instance reachable from the SignalR service and the
            // key store until Dispose removes them.
            _signalRService.OrderToFoodPointEvent += OrderToFoodPointEvent;
            _signalRService.OrderRestoredEvent += OrderRestored;
            _keyDownUpStore.KeyDownEvent += KeyDownUpStore_KeyDownEvent;
        }

        private void ExecuteOrderSelected(MultiOrder obj)
        {
            OnOrderControlClick(obj);
        }

        /// <summary>
        /// Nothing happens unless the current account may complete orders. Only the left Ctrl and
        /// left Shift keys are checked, so the right-hand modifiers do not trigger the bulk
        /// completion.
        /// </summary>
        private void KeyDownUpStore_KeyDownEvent(KeyEventArgs e)
        {
            if (!_accountStore.CurrentAccount.CanCompleteOrder) return;

            //Ctrl+Shift+C
            if (e.Key == System.Windows.Input.Key.C && System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl)
                && System.Windows.Input.Keyboard.IsKeyDown(Key.LeftShift))
            {
                if (MessageBox.Show("Вы действительно хотите завершить все заказы?", "Завершение всех заказов",
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) return;

                // The bulk completion runs on a thread-pool thread so the UI stays responsive
                // behind the waiting dialog. The loop iterates a list snapshot taken on the
                // dispatcher, so SignalR events that add items meanwhile do not disturb the
                // enumeration.
                Task.Run(async () =>
                {
                    List<MultiOrder> shouldRemovedOrders = new List<MultiOrder>();

                    try
                    {
                        _dialogNavigationService.ShowDialog<WaitingViewModel>();

                        // Orders are completed one at a time, each awaited before the next. Only
                        // orders whose completion succeeded are queued for removal, so a failed
                        // one stays on the screen.
                        foreach (var order in Application.Current.Dispatcher.Invoke(() => Orders.ToList()))
                        {
                            //Skip first element new order
                            if (order.IsInitial) continue;

                            // This default Result is replaced by the awaited call on the next
                            // statement, so its initial content is never read.
                            var result = new Result<OrderDtoResponse>();

                            result = await _orderApiV2Service.FastCompleteOrder(new CompleteOrder
                            {
                                Id = order.OrderId,
                                WorkerCloseId = _accountStore.CurrentAccount.Id
                            });

                            // A CallCenterOrderId of 0 marks an order that did not come from the
                            // call center, so the server is told to close a delivery only for the
                            // other orders.
                            if (result.IsSuccess && result.Value.CallCenterOrderId != 0)
                            {
                                await _signalRService.NotifyServerToChangeDeliverStatusToClosed(
                                    new ClosedCallCenterOrder
                                    {
                                        CallCenterOrderId = result.Value.CallCenterOrderId
                                    });
                            }

                            if (result.IsSuccess) shouldRemovedOrders.Add(order);
                        }

                        // Removal waits until every order has been processed and then runs in one
                        // batch on the UI thread.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            foreach (var order in shouldRemovedOrders)
                            {
                                Orders.Remove(order);
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        // If an exception stops the loop, orders already completed are still
                        // removed. For example, when the third of five orders throws, the first
                        // two leave the list if they succeeded, and the other three stay.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            foreach (var order in shouldRemovedOrders)
                            {
                                Orders.Remove(order);
                            }
                        });

                        MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    finally
                    {
                        // The waiting dialog is closed in finally, so it closes on both the
                        // success and the error path.
                        _dialogNavigationService.CloseDialog<ModalNavigationStore>();
                    }
                });
            }
        }

        /// <summary>
        /// The global shift is fetched and stored on the account store before the orders are
        /// loaded. An order counts as a call-center order when its ArticulId is greater than zero.
        /// </summary>
        protected override async Task Initialize()
        {
            var shift = await _shiftApiService.GetCurrentGlobalShift();

            _accountStore.GlobalShift = shift;

            var from = (await _orderApiService.GetMultiOrders()).Select(x => new MultiOrder
            {
                Created = x.Created,
                OrderId = x.OrderId,
                OrderNumber = x.OrderNumber,
                Total = x.Total,
                CustomerAddress = x.Address,
                CustomerPhoneNumber = x.PhoneNumber,
                ArticulId = x.ArticulId,
                OrderStatus = x.OrderStatus,
                OrderType = x.OrderType,
                IsOrderReady = x.IsReady,
                IsCallCenter = x.ArticulId > 0,
                CanMakeOnTheWay = CanMakeOnTheWay
            });

            var newOrder = new MultiOrder
            {
                IsInitial = true
            };

            // Orders is replaced by a new collection rather than refilled, so any earlier items
            // are dropped.
            Orders = new ObservableCollection<MultiOrder>(from);

            // The placeholder goes to index 0 after the API items. Items that arrive later through
            // the events are appended after the loaded ones.
            Orders.Insert(0, newOrder);
        }

        /// <summary>
        /// IsOrderReady is set only when the API returns true. A false result leaves the item
        /// unchanged and shows nothing.
        /// </summary>
        private async Task ExecuteMakeAsReadyCommand(MultiOrder order)
        {
            var result = await _orderApiService.SetTakeAwayOrderReadyStatus(new OrderReadyStatusRequest
            {
                IsReady = true,
                OrderId = order.OrderId,
                OrderNumber = order.OrderNumber
            });

            if (!result) return;

            Application.Current.Dispatcher.Invoke(() => { order.IsOrderReady = true; });
        }

        private async Task ExecutePrintOrderCommand(MultiOrder order)
        {
            await _printService.PrintOrder(order.OrderId);
        }

        /// <summary>
        /// Events that arrive before Initialize has created Orders are ignored. The duplicate check
        /// and the Add run in the same dispatcher call, so an order already in the list is not
        /// added a second time.
        /// </summary>
        private void OrderRestored(RestoredOrder restoredOrder)
        {
            if (Orders == null) return;

            Application.Current.Dispatcher.Invoke(() =>
            {
                if (Orders.FirstOrDefault(x => x.OrderId == restoredOrder.OrderId) != null) return;

                Orders.Add(new MultiOrder
                {
                    ArticulId = restoredOrder.ArticulId,
                    Created = restoredOrder.Created,
                    CustomerAddress = restoredOrder.Address,
                    CustomerPhoneNumber = restoredOrder.PhoneNumber,
                    IsCallCenter = restoredOrder.ArticulId > 0,
                    IsOrderReady = restoredOrder.IsReady,
                    OrderId = restoredOrder.OrderId,
                    OrderNumber = restoredOrder.OrderNumber,
                    OrderStatus = restoredOrder.OrderStatus,
                    OrderType = restoredOrder.OrderType,
                    Total = restoredOrder.Total,
                    CanMakeOnTheWay = CanMakeOnTheWay
                });
            });
        }

        /// <summary>
        /// An OrderId of 0 is ignored, which covers the placeholder item because its OrderId is
        /// never set. The confirmation prompt appears only when AskConfirmation is on.
        /// MustSuccessRegos is sent here but not in the bulk Ctrl+Shift+C path.
        /// </summary>
        private async Task ExecuteFastCompleteOrderCommand(MultiOrder order)
        {
            if (order.OrderId == 0) return;

            if (AskConfirmation && MessageBox.Show("Вы действительно хотите завершить заказ?", "Завершение заказа",
                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) return;

            var result = new Result<OrderDtoResponse>();

            result = await _orderApiV2Service.FastCompleteOrder(new CompleteOrder
            {
                Id = order.OrderId,
                WorkerCloseId = _accountStore.CurrentAccount.Id,
                MustSuccessRegos = MustSuccessRegos
            });

            // When the call returns null, nothing happens. Otherwise HandleOrderResponse receives
            // the notification service and the success and error handlers.
            result?.HandleOrderResponse(
            _notificationService,
            HandleCompltedOrderWhenSuccess,
            HandleCompletedOrderWhenError);
        }

        /// <summary>
        /// The confirmation is asked before the OrderId check. The item is removed only on success.
        /// The four listed error codes each show their own message, and any other error code shows
        /// nothing.
        /// </summary>
        private async Task ExecuteCancelOrderCommand(MultiOrder order)
        {
            if (MessageBox.Show("Вы действительно хотите отменить заказ?", "Отмена зказа",
                     MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) return;

            if (order.OrderId == 0) return;

            var result = await _orderApiV2Service.CancelOrder(new CancelOrder
            {
                ClosedDate = DateTime.Now,
                OrderId = order.OrderId,
                WorkerClosedId = _accountStore.CurrentAccount.Id,
            });

            if (result.IsSuccess) Application.Current.Dispatcher.Invoke(() => Orders.Remove(order));
            else if (result.ErrorCode == Constants.CannotCreateOrderTableAlreadyHasOrder)
                MessageBox.Show(Resources.CannotCreateOrderTableAlreadyHasOrder);
            else if (result.ErrorCode == Constants.CannotUpdateOrCloseOrderOrderAlreadyClosed)
                MessageBox.Show(Resources.CannotUpdateOrCloseOrderOrderAlreadyClosed);
            else if (result.ErrorCode == Constants.CannotCancelOrderOrderAlreadyClosed)
                MessageBox.Show(Resources.CannotCancelOrderOrderAlreadyClosed);
            else if (result.ErrorCode == Constants.OrderTotalCashAndCardDoesntMatchError)
            {
                MessageBox.Show("Сумма отличается", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
            }
        }

        /// <summary>
        /// The local status changes to OnTheWay only after the server accepts the change. The only
        /// failure that shows a message is the websocket-not-running code.
        /// </summary>
        private async Task ExecuteMakeOrderOnTheWayCommand(MultiOrder order)
        {
            if (MessageBox.Show("Изменить заказ на \"В пути\"?", "Статус заказа",
                MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) return;

            var model = new ChangeOrderStatusModel
            {
                OrderId = order.OrderId,
                OrderStatus = OrderStatus.OnTheWay
            };

            var result = await _orderApiService.MakeDeliverOrderOnTheWay(model);

            if (result.IsSuccess)
            {
                Application.Current.Dispatcher.Invoke(() => order.OrderStatus = OrderStatus.OnTheWay);
            }
            else if (result.ErrorCode == Constants.WebsocketIsNotRunning)
            {
                MessageBox.Show(Resources.WebsocketIsNotRunning, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
            }
        }

        /// <summary>
        /// A MultiOrderOperationViewModel is resolved from the service provider, set as the current
        /// view, and then given the clicked model through OnNavigatedTo.
        /// </summary>
        protected override void OnOrderControlClick(MultiOrder model)
        {
            var service = _serviceProvider.GetRequiredService<MultiOrderOperationViewModel>();

            _navigationStore.CurrentViewModel = service;

            service.OnNavigatedTo(model);
        }

        /// <summary>
        /// The event is handled as an upsert keyed by OrderId. An unknown order is appended with
        /// IsCallCenter set to true whatever its ArticulId is. A known order gets only its total,
        /// phone number and address refreshed, while its status and ready flag keep their current
        /// values.
        /// </summary>
        private void OrderToFoodPointEvent(CallCenterOrderDTO model)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                var order = Orders.FirstOrDefault(x => x.OrderId == model.OrderId);

                if (order == null)
                {
                    order = new MultiOrder
                    {
                        ArticulId = model.ArticulId,
                        Created = model.Created,
                        CustomerAddress = model.CustomerAddress,
                        CustomerPhoneNumber = model.CustomerPhoneNumber,
                        OrderId = model.OrderId,
                        OrderNumber = model.OrderNumber,
                        Total = model.Total,
                        OrderStatus = model.OrderStatus,
                        IsCallCenter = true,
                        OrderType = model.OrderType,
                        CanMakeOnTheWay = CanMakeOnTheWay
                    };
                    Orders.Add(order);
                }
                else
                {
                    order.Total = model.Total;
                    order.CustomerPhoneNumber = model.CustomerPhoneNumber;
                    order.CustomerAddress = model.CustomerAddress;
                }
            });
        }

        /// <summary>
        /// All three handlers attached in the constructor are removed here. This is the only place
        /// they are detached.
        /// </summary>
        public override void Dispose()
        {
            _signalRService.OrderToFoodPointEvent -= OrderToFoodPointEvent;
            _keyDownUpStore.KeyDownEvent -= KeyDownUpStore_KeyDownEvent;
            _signalRService.OrderRestoredEvent -= OrderRestored;
        }
    }
}
