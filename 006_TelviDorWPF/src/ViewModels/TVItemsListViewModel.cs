/*
 * Keeps a live list of not-ready orders for a TV display. LoadData fetches the filtered list from
 * the API and rebuilds the cards; SignalR events then add, replace or remove single cards as
 * orders change, are canceled or become ready. Changes to Orders after construction go through the
 * UI dispatcher, and the SignalR handlers also take _orderLock. The filter comes from application
 * settings and falls back to hall and take-away orders of the last day; the settings dialog
 * reloads the list with the new filter, and Dispose detaches the handlers the constructor
 * attaches.
 */
using TelviDor.API.Interfaces;
using TelviDor.Shared.Models;
using TelviDor.Shared.DTO;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.WPF.Stores;
using System.Windows;
using TelviDor.WPF.Models;
using TelviDor.WPF.Models.Infrastructure;
using Prism.Commands;
using TelviDor.WPF.Dialog;
using System.Windows.Controls;
using TelviDor.WPF.Localization;
using TelviDor.WPF.State.Accounts;
using TelviDor.WPF.Services;

namespace TelviDor.WPF.ViewModels
{
    public class TVItemsListViewModel : ViewModelBase
    {
        private readonly DistributtionOrdersStore _distributtionOrdersStore;
        private readonly SignalRService _signalRService;
        private readonly IOrderApiService _orderApiService;
        private readonly IDialogNavigationService _dialogNavigationService;
        private readonly IAccountStore _accountStore;
        private readonly IOrderOperationService _orderOperationService;
        private readonly IApplicationSettingService _applicationSettingService;
        public static string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "sound.mp3");
        private ObservableCollection<OrderedProduct> _orders;
        public ObservableCollection<OrderedProduct> Orders
        {
            get => _orders;
            set => SetProperty(ref _orders, value);
        }

        private bool _isExecuting;
        public bool IsExecuting
        {
            get => _isExecuting;
            // Raising IsEnabled here refreshes MakeAllOrdersReadyCommand's CanExecute, because
            // that command observes IsEnabled, not IsExecuting.
            set => SetProperty(ref _isExecuting, value, () => OnPropertyChanged(nameof(IsEnabled)));
        }
        /// <summary>
        /// Read from the settings service on every access, so it always reflects the current
        /// setting value.
        /// </summary>
        public bool OpenState => _applicationSettingService.ApplicationSetting.CardAlwaysInOpenStateInTvView;
        public bool IsEnabled => !IsExecuting;

        public DelegateCommand<OrderedProduct> MakeReadyCommand { get; set; }
        public DelegateCommand<OrderedProduct> MakeAllOrdersReadyCommand { get; set; }
        public DelegateCommand PlaySoundCommand { get; set; }
        public DelegateCommand SettingCommand { get; set; }

        public GetTvItemsRequest NotReadyOrder { get; set; }
        /// <summary>
        /// Taken by the SignalR handlers around their edits to Orders, inside the dispatcher call.
        /// </summary>
        private object _orderLock = new object();
        public TVItemsListViewModel(DistributtionOrdersStore distributtionOrdersStore,
           SignalRService signalRService,
           IOrderApiService orderApiService,
           IDialogNavigationService dialogNavigationService,
           IAccountStore accountStore,
          IOrderOperationService orderOperationService,
          IApplicationSettingService applicationSettingService)
        {
            _distributtionOrdersStore = distributtionOrdersStore;
            _signalRService = signalRService;
            _orderApiService = orderApiService;
            _dialogNavigationService = dialogNavigationService;
            _accountStore = accountStore;
            _orderOperationService = orderOperationService;
            _applicationSettingService = applicationSettingService;
            // MakeReadyCommand has no CanExecute, so single cards stay clickable during a load;
            // only the bulk command is gated by IsEnabled.
            MakeReadyCommand = new DelegateCommand<OrderedProduct>(async (o) => await ExecuteMakeReadyCommand(o));
            PlaySoundCommand = new DelegateCommand(ExecutePlaySoundCommand);
            SettingCommand = new DelegateCommand(ExecuteSettingCommand);

            MakeAllOrdersReadyCommand = new DelegateCommand<OrderedProduct>(ExecuteMakeAllOrdersReadyCommand).ObservesCanExecute(() => IsEnabled);
            Orders = new ObservableCollection<OrderedProduct>();

            _signalRService.OrderCreatedOrUpdatedEvent += OrderCreatedOrUpdatedEvent;
            _signalRService.OrderCancelOrCompleteEvent += OrderCancelOrCompleteEvent;
            _signalRService.OrderReadyEvent += OrderReadyEvent;
            NotReadyOrder = _applicationSettingService.ApplicationSetting.GetNotReadyOrder;

            // With no saved filter, hall and take-away orders from the last day are shown; the
            // other type flags keep whatever the request type defaults them to.
            if (NotReadyOrder == null)
            {
                NotReadyOrder = new GetTvItemsRequest()
                {
                    GetHallOrder = true,
                    GetTakeAwayOrder = true,
                    LastNDays = 1
                };
            }
            // The returned task is not awaited, so construction finishes before the first load
            // completes.
            LoadData();
        }

        /// <summary>
        /// Called from SignalR, possibly off the UI thread, so the removal is sent to the
        /// dispatcher; an unknown order id finds nothing, and the collection is left unchanged.
        /// </summary>
        private void OrderReadyEvent(OrderReadyStatusRequest orderReadyStatusRequest)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                lock (_orderLock)
                {
                    var existed = Orders.FirstOrDefault(x => x.OrderId == orderReadyStatusRequest.OrderId);
                    Orders.Remove(existed);
                }
            });
        }

        void ExecuteSettingCommand()
        {
            // The callback refreshes only on success: it re-reads the filter the dialog saved and
            // reloads, which LoadData skips if a load or bulk operation is already running.
            _dialogNavigationService.ShowDialog<NotReadyOrdersStatusSettingViewModel, bool>((callback) =>
            {
                if (callback.IsSuccess)
                {
                    NotReadyOrder = _applicationSettingService.ApplicationSetting.GetNotReadyOrder;
                    LoadData();
                }
            });
        }
        private async void ExecutePlaySoundCommand()
        {
           await _signalRService.PlaySound();
        }
        private void OrderCancelOrCompleteEvent(CancelOrCompleteOrderRequest request)
        {
            // Only cancellations remove a card; a completion without cancellation changes nothing
            // here.
            if (request.IsCanceled)
            {
                var existed = Orders.FirstOrDefault(x => x.OrderId == request.OrderId);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    lock (_orderLock)
                    {
                        if (existed != null)
                            Orders.Remove(existed);
                    }
                });
            }
        }

        private void OrderCreatedOrUpdatedEvent(OrderedProductDto order)
        {
            // The existing card is looked up before filtering; an order whose type the filter
            // excludes returns without any change to the list.
            var existed = Orders.FirstOrDefault(x => x.OrderId == order.OrderId);
            if (!Validate(order.OrderType))
                return;
            Application.Current.Dispatcher.Invoke(() =>
            {
                lock (_orderLock)
                {
                    // An update replaces the card rather than editing it, so the rebuilt card
                    // moves to the end of the list.
                    if (existed != null)
                        Orders.Remove(existed);
                    var items = new List<KDSOrderItemViewModel>();
                    // New and updated items are merged per product: product 5 with Count 1 in new
                    // items and Count 2 in updated items becomes one line with Count 3. That line
                    // takes its id, image, state, title and modifiers from the first of those
                    // items.
                    foreach (var tempItems in (order.NewCreatedItems.Concat(order.UpdatedOrderItems)).GroupBy(z => z.ProductId))
                    {
                        var item = tempItems.First();
                        items.Add(new KDSOrderItemViewModel()
                        {
                            Count = tempItems.Sum(z => z.Count),
                            ProductId = item.ProductId,
                            Image = item.Image,
                            State = item.State,
                            OrderItemId = item.OrderItemId,
                            ProductTitle = item.ProductTitle,
                            Modifiers = item.Modifiers?.Select(m => new KDSModifierOrderItemViewModel(m))
                        });
                    }
                    // CanMakeAsReady is fixed from the current account when the card is built, and
                    // the colors come from the store by order type.
                    var orderPageModel = new OrderedProduct()
                    {
                        Created = order.Created,
                        OrderId = order.OrderId,
                        OrderNumber = order.OrderNumber,
                        CanMakeAsReady = _accountStore.CurrentAccount.CanMakeAsReadyOrder,
                        OrderType = order.OrderType,
                        TableNumber = order.TableNumber,
                        BackgroundAndTextColor = _distributtionOrdersStore.GetByOrderType(order.OrderType)
                    };
                    orderPageModel.OrderItems.AddRange(items);
                    Orders.Add(orderPageModel);
                }
            });

        }

        private async Task ExecuteMakeReadyCommand(OrderedProduct order)
        {
            // On success the card is removed on the UI thread; on failure it stays, and the error
            // code is turned into a message.
            var result = await _orderOperationService.MakeOrderReady(order.OrderId);
            if (result.IsSuccess)
            {
                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    Orders.Remove(order);
                });
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(ErrorContainer.GetErrorMessage(result.ErrorCode));
            }

        }


        private void ExecuteMakeAllOrdersReadyCommand(OrderedProduct obj)
        {
            var preparedModel = new ListOrderReadyStatusRequest()
            {
                Orders = new List<OrderReadyStatusRequest>()
            };
            // The confirmation comes before the permission check, so a user without the right
            // still sees the question before being refused.
            if (MessageBox.Show(OrderStrings.DoYouReallyWantToMarkItAsReady, "", MessageBoxButton.YesNo,
                    MessageBoxImage.Asterisk, MessageBoxResult.Yes, MessageBoxOptions.DefaultDesktopOnly) ==
                MessageBoxResult.No)
            {
                return;
            }

            if (!_accountStore.CurrentAccount.CanMakeAsReadyOrder)
            {
                MessageBox.Show(OrderStrings.NoPermission);
                return;
            }
            // IsExecuting is set before the background task starts, so the command is disabled and
            // LoadData returns early until the finally block clears the flag on the UI thread.
            IsExecuting = true;
            Task.Run(async () =>
            {
                try
                {
                    // The request holds every card in Orders at this moment, each marked ready
                    // with its id, number and type.
                    foreach (var orderByNumber in Orders)
                    {
                        preparedModel.Orders.Add(new OrderReadyStatusRequest(orderByNumber.OrderId, orderByNumber.OrderNumber,
                               orderByNumber.OrderType, true));
                    }

                    // Cards are removed only when the API reports success; on false the list stays
                    // as it was.
                    if (await _orderApiService.SetOrdersListReadyStatus(preparedModel))
                    {
                        await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                                {
                                    // Removes only the orders that were sent as ready.
                                    foreach (var sent in preparedModel.Orders)
                                    {
                                        // Matching is by id, so a card that an update replaced
                                        // after the request was built is still removed.
                                        var existed = Orders.FirstOrDefault(x => x.OrderId == sent.OrderId);
                                        if (existed != null)
                                            Orders.Remove(existed);
                                    }
                                });
                    }
                }
                finally
                {
                    // Runs even when the API call throws, so the command is always re-enabled.
                    System.Windows.Application.Current.Dispatcher.Invoke(() => IsExecuting = false);
                }
            });
        }

        public async Task LoadData()
        {
            // A call made while busy returns at once instead of waiting, so a reload requested
            // during a bulk ready operation does not happen.
            if (IsExecuting)
                return;
            IsExecuting = true;
            try
            {
                await _distributtionOrdersStore.LoadInitial();
                var orders = await _orderApiService.GetTvItems(NotReadyOrder);
                IntializeData(orders);
            }
            finally
            {
                Application.Current.Dispatcher.Invoke(() => IsExecuting = false);

            }
        }

        /// <summary>
        /// Replaces the whole list: it clears the cards and builds one per DTO from NewCreatedItems
        /// only. Each item gets its own line with no merging by product, unlike the SignalR update
        /// path.
        /// </summary>
        public void IntializeData(IEnumerable<OrderedProductDto> orders)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                Orders?.Clear();
                foreach (var item in orders)
                {
                    var orderPageModel = new OrderedProduct()
                    {
                        Created = item.Created,
                        OrderId = item.OrderId,
                        OrderNumber = item.OrderNumber,
                        BackgroundAndTextColor = _distributtionOrdersStore.GetByOrderType(item.OrderType),
                        CanMakeAsReady = _accountStore.CurrentAccount.CanMakeAsReadyOrder,
                        OrderType = item.OrderType,
                        TableNumber = item.TableNumber
                    };
                    orderPageModel.OrderItems.AddRange(item.NewCreatedItems.Select(x => new KDSOrderItemViewModel()
                    {
                        Count = x.Count,
                        Image = x.Image,
                        State = x.State,
                        OrderItemId = x.OrderItemId,
                        ProductId = x.ProductId,
                        Modifiers = x.Modifiers?.Select(t => new KDSModifierOrderItemViewModel(t)),
                        ProductTitle = x.ProductTitle
                    }));
                    Orders.Add(orderPageModel);
                }
            });
        }

        /// <summary>
        /// Detaches the three SignalR handlers; without this the service would keep calling this
        /// instance after it is disposed.
        /// </summary>
        public override void Dispose()
        {
            _signalRService.OrderCreatedOrUpdatedEvent -= OrderCreatedOrUpdatedEvent;
            _signalRService.OrderCancelOrCompleteEvent -= OrderCancelOrCompleteEvent;
            _signalRService.OrderReadyEvent -= OrderReadyEvent;
        }

        /// <summary>
        /// Each of the four listed types is accepted only when its flag in NotReadyOrder is set;
        /// any other order type is always accepted.
        /// </summary>
        private bool Validate(Domain.Entities.OrderType orderType)
        {
            if (orderType == Domain.Entities.OrderType.Deliver && !NotReadyOrder.GetDeliverOrder)
                return false;
            if (orderType == Domain.Entities.OrderType.Hall && !NotReadyOrder.GetHallOrder)
                return false;
            if (orderType == Domain.Entities.OrderType.TakeAway && !NotReadyOrder.GetTakeAwayOrder)
                return false;
            if (orderType == Domain.Entities.OrderType.Table && !NotReadyOrder.GetTableOrder)
                return false;
            return true;
        }

    }
}
