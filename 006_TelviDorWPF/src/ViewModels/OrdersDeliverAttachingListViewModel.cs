/*
 * Keeps a live list of call-center orders that have no courier yet, filtered by order type, and
 * lets the operator act on them. Initialize loads the orders from the order API into a master
 * list, and the bound Orders collection is rebuilt from that list whenever the type filter
 * changes. SignalR events add new orders and remove canceled ones while the view is open. Every
 * change to the two lists takes _lockObject and runs on the WPF dispatcher. Commands open dialogs,
 * print, or mark an order as taken by the customer, and a successful courier attachment reloads
 * everything.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Services;
using TelviDor.WPF.Services.Notification;
using TelviDor.WPF.State.Accounts;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Resources = TelviDor.WPF.Properties.Resources;

namespace TelviDor.WPF.ViewModels
{
    public class OrdersDeliverAttachingListViewModel : ViewModelBase
    {
        /// <summary>
        /// Master list of every loaded or received order, whatever the filter. Orders holds only
        /// the filtered subset, and both lists share the same instances, so an order is removed
        /// from each by reference.
        /// </summary>
        private IList<CallCenterOrder> _allOrders;

        private readonly SignalRService _signalRService;
        private readonly ILogger<OrdersDeliverAttachingListViewModel> _logger;
        private readonly IOrderApiService _orderApiService;
        private readonly IAccountStore _accountStore;
        private readonly IPrintService _printService;
        private readonly INotificationService _notificationService;
        private readonly IDialogNavigationService _dialogNavigationService;

        /// <summary>
        /// The collection the view binds to. It is replaced as a whole on each filter change or
        /// reload, but changed item by item on SignalR events and customer pickups.
        /// </summary>
        private ObservableCollection<CallCenterOrder> _orders;

        public ObservableCollection<CallCenterOrder> Orders
        {
            get { return _orders; }
            set
            {
                SetProperty(ref _orders, value);
            }
        }

        /// <summary>
        /// Filter choices in a fixed order. Initialize picks index 1, the Deliver entry, as the
        /// default after loading.
        /// </summary>
        public ObservableCollection<string> OrderTypes { get; set; }

        private string _selectedOrderType;

        public string SelectedOrderType
        {
            get { return _selectedOrderType; }
            set
            {
                // SetProperty runs the callback only when the value actually changes, which is why
                // Initialize calls SelectedOrderTypeChanged itself when the filter is already
                // Deliver.
                SetProperty(ref _selectedOrderType, value, () => { SelectedOrderTypeChanged(); });
            }
        }


        /// <summary>
        /// Expression-bodied, so each read of a command property returns a new DelegateCommand.
        /// </summary>
        public DelegateCommand<IList> AttachCourierCommand => new(ExecuteAttachCourierCommand);
        public DelegateCommand OrderHistoryCommand => new(ExecuteOrderHistoryCommand);
        public DelegateCommand UnpaymentOrdersCommand => new(ExecuteUnpaymentOrdersCommand);
        public DelegateCommand<CallCenterOrder> TakenByCustomerCommand => new(ExecuteTakenByCustomerCommand);
        public DelegateCommand<CallCenterOrder> PrintCommand => new(ExecutePrintCommand);
        public DelegateCommand<CallCenterOrder> DetailCommand => new(ExecuteDetailCommand);


        /// <summary>
        /// Guards _allOrders and Orders against concurrent access from SignalR callbacks and async
        /// command continuations.
        /// </summary>
        private readonly object _lockObject = new();


        public OrdersDeliverAttachingListViewModel(SignalRService signalRService, ILogger<OrdersDeliverAttachingListViewModel> logger, IOrderApiService orderApiService, IAccountStore accountStore, IPrintService printService, INotificationService notificationService, IDialogNavigationService dialogNavigationService)
        {
            _signalRService = signalRService;
            _logger = logger;
            _orderApiService = orderApiService;
            _accountStore = accountStore;
            _printService = printService;
            _notificationService = notificationService;
            _dialogNavigationService = dialogNavigationService;

            OrderTypes = new ObservableCollection<string>()
            {
                Resources.All,
                Resources.Deliver,
                Resources.Take_Away
            };

            // Handlers are attached before the first load completes; Dispose detaches them.
            _signalRService.OrderToFoodPointEvent += OrderToFoodPointEvent;
            _signalRService.OrderCancelOrCompleteEvent += OrderCancelOrCompleteEvent;

            _allOrders = new List<CallCenterOrder>();

            // Not awaited: the constructor returns at once and the lists fill when the API call
            // finishes.
            Initialize();
        }

        private void OrderCancelOrCompleteEvent(CancelOrCompleteOrderRequest orderRequest)
        {
            // Only cancellations remove an order here; a request that is not canceled leaves both
            // lists unchanged.
            if (orderRequest.IsCanceled)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    lock (_lockObject)
                    {
                        CallCenterOrder order = _allOrders.FirstOrDefault(x => x.OrderId == orderRequest.OrderId);

                        if (order != null)
                        {
                            _allOrders.Remove(order);
                            // Orders may not contain the order under the current filter; Remove then
                            // simply returns false. Before the first load Orders is still null.
                            Orders?.Remove(order);
                        }
                    }
                });
            }
        }
        /// <summary>
        /// Printing is done by order id only; the rest of the order object is not used.
        /// </summary>
        private async void ExecutePrintCommand(CallCenterOrder callCenterOrder)
        {
            await _printService.PrintOrder(callCenterOrder.OrderId);
        }


        private async Task Initialize()
        {
            IEnumerable<CallCenterOrderDTO> data = await _orderApiService.GetOrdersWithoutCouriers();

            // Mapped once, so the master list and the displayed list hold the same CallCenterOrder
            // objects and removals by instance reach both.
            IEnumerable<CallCenterOrder> mapped = data.Select(x => new CallCenterOrder()
            {
                Created = x.Created,
                OrderId = x.OrderId,
                OrderNumber = x.OrderNumber,
                Total = x.Total,
                CustomerAddress = x.CustomerAddress,
                CustomerPhoneNumber = x.CustomerPhoneNumber,
                ArticulId = x.ArticulId,
                OrderStatus = x.OrderStatus,
                OrderType = x.OrderType
            }).ToList();

            lock (_lockObject)
            {
                // Replaces the master list entirely, so anything added to the old list before this
                // point is discarded.
                _allOrders = new List<CallCenterOrder>(mapped);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    Orders = new ObservableCollection<CallCenterOrder>(mapped);

                    // Setting the filter runs SelectedOrderTypeChanged, which rebuilds Orders from
                    // _allOrders, sorted by type then creation time. On a reload the filter may
                    // already be set, which raises no change, so the rebuild is called directly.
                    if (SelectedOrderType == OrderTypes[1])
                    {
                        SelectedOrderTypeChanged();
                    }
                    else
                    {
                        SelectedOrderType = OrderTypes[1];
                    }
                });

                if (_allOrders is null)
                {
                    _allOrders = new List<CallCenterOrder>();
                }
            }
        }


        /// <summary>
        /// A pushed order becomes a CallCenterOrder only if its id is not already known, so
        /// repeated events for the same order add nothing.
        /// </summary>
        private void OrderToFoodPointEvent(CallCenterOrderDTO model)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                lock (_lockObject)
                {
                    CallCenterOrder result = _allOrders.FirstOrDefault(x => x.OrderId == model.OrderId);

                    if (result is null)
                    {
                        result = new CallCenterOrder()
                        {
                            ArticulId = model.ArticulId,
                            Created = model.Created,
                            CustomerAddress = model.CustomerAddress,
                            CustomerPhoneNumber = model.CustomerPhoneNumber,
                            OrderId = model.OrderId,
                            OrderNumber = model.OrderNumber,
                            Total = model.Total,
                            OrderType = model.OrderType
                        };

                        _allOrders.Add(result);


                        // A new order is appended to the end of Orders only if it matches the
                        // current filter. It is not placed in sorted position, so the
                        // type-then-time order returns only on the next rebuild.
                        if (!string.IsNullOrWhiteSpace(SelectedOrderType))
                        {
                            if (SelectedOrderType == Resources.All)
                            {
                                Orders.Add(result);
                            }
                            else if (SelectedOrderType == Resources.Deliver && result.OrderType == OrderType.DELIVER)
                            {
                                Orders.Add(result);
                            }
                            else if (SelectedOrderType == Resources.Take_Away && result.OrderType == OrderType.SELF_PICKUP)
                            {
                                Orders.Add(result);
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Sends the order id and the current account's id to the API, and removes the order
        /// locally only after the server reports success.
        /// </summary>
        private async void ExecuteTakenByCustomerCommand(CallCenterOrder order)
        {
            Result result = await _orderApiService.TakenByCustomer(new TakenByCustomerDto()
            {
                OrderId = order.OrderId,
                WorkerId = _accountStore.CurrentAccount.Id
            });

            lock (_lockObject)
            {
                if (result.IsSuccess)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        _allOrders.Remove(order);
                        Orders.Remove(order);
                    });

                    // Placeholders here are positional, so the three values fill them in the order
                    // given.
                    _logger.LogInformation("Order taken by customer order_id={0}-worker_id={1}-worker={2}",
                        order.OrderId,
                        _accountStore.CurrentAccount.Id,
                        _accountStore.CurrentAccount.Name);
                }
                else
                {
                    // Only the missing-open-shift error code gets a fixed text; any other error
                    // shows an empty message.
                    string message = result.ErrorCode == Constants.OpenedWorkerShiftDoesntExist ? "не удалось найти активную смену для данного сотрудника" : "";

                    _notificationService.ShowNotificationWhenError(message, 5);
                }
            }
        }

        /// <summary>
        /// Receives the grid's selected items. Cast is evaluated lazily, so a non-CallCenterOrder
        /// item throws when Any or All enumerates it.
        /// </summary>
        private void ExecuteAttachCourierCommand(IList ordersList)
        {
            IEnumerable<CallCenterOrder> orders = ordersList.Cast<CallCenterOrder>();

            if (orders.Any())
            {
                // The dialog opens only when every selected order is a delivery; a mixed selection
                // does nothing and shows no message.
                if (orders.All(x => x.OrderType == OrderType.DELIVER))
                {
                    _dialogNavigationService.ShowDialog<AttachOrdersToCourierViewModel, IEnumerable<CallCenterOrder>>(orders, AttachCallBack);
                }
            }
        }

        /// <summary>
        /// Called when the attach dialog closes. Only a successful result reloads from the API,
        /// since the attached orders then leave the no-courier list.
        /// </summary>
        private void AttachCallBack(ModelDialogParameter<IEnumerable<CallCenterOrder>> obj)
        {
            if (obj.IsSuccess)
            {
                // The reload is started and not awaited, so the callback returns before the lists
                // are refreshed.
                _ = Initialize();
            }
        }

        private void ExecuteOrderHistoryCommand()
        {
            _dialogNavigationService.ShowDialog<OrdersToCourierAttachingHistoryViewModel>();
        }
        private void ExecuteDetailCommand(CallCenterOrder order)
        {
            _dialogNavigationService.ShowDialog<ReportPaymentDetailViewModel, int>(order.OrderId);
        }

        private void ExecuteUnpaymentOrdersCommand()
        {
            _dialogNavigationService.ShowDialog<CouriersPayOrdersViewModel>();
        }

        /// <summary>
        /// Rebuilds Orders from _allOrders for the current filter. A null filter leaves Orders
        /// unchanged.
        /// </summary>
        private void SelectedOrderTypeChanged()
        {
            if (SelectedOrderType == null)
            {
                return;
            }

            IEnumerable<CallCenterOrder> collection
            = _allOrders;

            // Any value other than Deliver or Take_Away, including All, keeps the whole master
            // list.
            if (SelectedOrderType == Resources.Deliver)
            {
                collection = _allOrders.Where(x => x.OrderType == OrderType.DELIVER);
            }
            else if (SelectedOrderType == Resources.Take_Away)
            {
                collection = _allOrders.Where(x => x.OrderType == OrderType.SELF_PICKUP);
            }

            // Sorts first by the OrderType enum value, then by creation time. For example, two
            // deliveries created at 10:05 and 09:50 are listed 09:50 first, and the whole group is
            // placed according to where DELIVER falls in the enum.
            Orders = new ObservableCollection<CallCenterOrder>(collection
                .OrderBy(x => x.OrderType)
                .ThenBy(f => f.Created));
        }

        /// <summary>
        /// Detaching both handlers lets the SignalR service stop calling into this view model once
        /// it is closed.
        /// </summary>
        public override void Dispose()
        {
            _signalRService.OrderCancelOrCompleteEvent -= OrderCancelOrCompleteEvent;
            _signalRService.OrderToFoodPointEvent -= OrderToFoodPointEvent;
        }
    }
}
