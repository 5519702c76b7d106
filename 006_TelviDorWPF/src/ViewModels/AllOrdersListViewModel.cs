/*
 * Keeps a bindable list of open orders for a WPF view, loaded from the order API when the view
 * model is built and then kept in step with order events from SignalRService. Created or updated
 * orders are rebuilt and replace any entry with the same OrderId, and canceled orders are removed.
 * The commands send ready-status requests through the order API and drop the matching orders from
 * the list when the call returns true. Every change to Orders runs through the application
 * dispatcher, and the event handlers also take _orderLock. IsExecuting drives IsEnabled, which
 * gates the mark-all command, and Dispose detaches both event handlers.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Services;
using TelviDor.WPF.State.Accounts;
using Microsoft.AspNetCore.SignalR.Client;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.ViewModels
{
    public class AllOrdersListViewModel : ViewModelBase
    {
        private readonly SignalRService _signalRService;
        private readonly IOrderApiService _orderApiService;
        private readonly IAccountStore _accountStore;
        private readonly IApplicationSettingService _applicationSettingService;

        private ObservableCollection<Models.Infrastructure.OrderedProduct> _orders;
        public ObservableCollection<Models.Infrastructure.OrderedProduct> Orders
        {
            get { return _orders; }
            set { SetProperty(ref _orders, value); }
        }


        private bool _isExecuting;
        public bool IsExecuting
        {
            get { return _isExecuting; }
            // The callback raises a change for IsEnabled, because that property is computed from
            // IsExecuting and has no setter of its own to raise it.
            set { SetProperty(ref _isExecuting, value, () => { OnPropertyChanged(nameof(IsEnabled)); }); }
        }

        public bool IsEnabled
        {
            get { return !IsExecuting; }
        }

        public DelegateCommand<Models.Infrastructure.OrderedProduct> MakeReadyCommand { get; set; }
        public DelegateCommand<Models.Infrastructure.OrderedProduct> MakeAllOrdersReadyCommand { get; set; }
        public DelegateCommand PlaySoundCommand { get; set; }
        public AllOrdersListViewModel(SignalRService signalRService, IOrderApiService orderApiService, IAccountStore accountStore, IApplicationSettingService applicationSettingService)
        {
            _signalRService = signalRService;
            _orderApiService = orderApiService;
            _accountStore = accountStore;
            _applicationSettingService = applicationSettingService;
            MakeReadyCommand = new DelegateCommand<Models.Infrastructure.OrderedProduct>(ExecuteMakeReadyCommand);
            PlaySoundCommand = new DelegateCommand(ExecutePlaySoundCommand);
            // ObservesCanExecute disables this command while IsEnabled is false, which is whenever
            // IsExecuting is true; the other two commands can always execute.
            MakeAllOrdersReadyCommand = new DelegateCommand<Models.Infrastructure.OrderedProduct>(ExecuteMakeAllOrdersReadyCommand).ObservesCanExecute(() => IsEnabled);
            var groupIds = _applicationSettingService.ApplicationSetting.ProductGroupIds;
            var productIds = _applicationSettingService.ApplicationSetting.ProductIds;
            Orders = new ObservableCollection<Models.Infrastructure.OrderedProduct>();
            // Both handlers are detached again in Dispose, since the event subscription keeps a
            // reference to this view model.
            _signalRService.OrderCreatedOrUpdatedEvent += OrderCreatedOrUpdatedEvent;
            _signalRService.OrderCancelOrCompleteEvent += OrderCancelOrCompleteEvent;
            // LoadData is not awaited, so the constructor returns while the request is still
            // running and IsExecuting stays true until it finishes.
            LoadData();
        }
        public static string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "sound.mp3");

        private async void ExecutePlaySoundCommand()
        {
            await _signalRService.PlaySound();
        }

        private void OrderCancelOrCompleteEvent(CancelOrCompleteOrderRequest request)
        {
            // Only canceled requests change the list; a request with IsCanceled false leaves
            // Orders untouched here.
            if (request.IsCanceled)
            {
                // The match is found by OrderId before dispatching, and the dispatched removal
                // uses that captured reference.
                var existed = Orders.FirstOrDefault(x => x.OrderId == request.OrderId);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    lock (_orderLock)
                    {
                        if (existed != null)
                        {
                            Orders.Remove(existed);
                        }
                    }
                });
            }
        }

        private void OrderCreatedOrUpdatedEvent(OrderedProductDto order)
        {
            var existed = Orders.FirstOrDefault(x => x.OrderId == order.OrderId);
            // Orders of type HereOrder never enter this list, whether they are new or updated.
            if (order.OrderType == OrderType.HereOrder)
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                lock (_orderLock)
                {
                    // Because an update is a remove followed by an add, the updated order moves to
                    // the end of the list.
                    if (existed != null)
                    {
                        Orders.Remove(existed);
                    }
                    var newOrderItems = new List<Models.Infrastructure.OrderedProductItem>();
                    // Items are merged per ProductId: counts are summed and the other fields come
                    // from the group's first item, so items for product 7 with counts 2 and 3
                    // become one item with count 5 and the first item's OrderItemId.
                    foreach (var eachProductGroup in order.OrderItems.GroupBy(z => z.ProductId))
                    {
                        var newOrder = eachProductGroup.First();
                        // IsReady is true when the first item's State equals
                        // OrderItemState.UnderProccess.
                        newOrderItems.Add(new Models.Infrastructure.OrderedProductItem
                        {
                            Count = eachProductGroup.Sum(z => z.Count),
                            ProductId = newOrder.ProductId,
                            HasImage = newOrder.HasImage,
                            Image = newOrder.Image,
                            IsReady = newOrder.State == OrderItemState.UnderProccess,
                            OrderItemId = newOrder.OrderItemId,
                            ProductTitle = newOrder.ProductTitle
                        });
                    }
                    // CanMakeAsReady is copied from the account that is current when the order is
                    // built and is not refreshed afterwards.
                    var newOrderedProduct = new Models.Infrastructure.OrderedProduct
                    {
                        Created = order.Created,
                        OrderId = order.OrderId,
                        OrderNumber = order.OrderNumber,
                        Total = order.Total,
                        OrderItems = new ObservableCollection<Models.Infrastructure.OrderedProductItem>(newOrderItems),
                        CanMakeAsReady = _accountStore.CurrentAccount.CanMakeAsReadyOrder,
                        OrderType = order.OrderType,
                        TableNumber = order.TableNumber
                    };
                    Orders.Add(newOrderedProduct);
                }
            });

        }


        private object _orderLock = new object();
        private void ExecuteMakeReadyCommand(Models.Infrastructure.OrderedProduct order)
        {
            // The request runs on a thread-pool task, and the continuation removes the order only
            // when the API returns true; on false the list is left as it is.
            Task.Run(() => _orderApiService.SetTakeAwayOrderReadyStatus(new OrderReadyStatusRequest
            {
                IsReady = true,
                OrderId = order.OrderId,
                OrderNumber = order.OrderNumber,
            })).ContinueWith(t =>
            {
                if (t.Result)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // The removal is by reference, using the same instance the command
                        // received as its parameter.
                        Orders.Remove(order);
                    });
                }
            });
        }

        private void ExecuteMakeAllOrdersReadyCommand(Models.Infrastructure.OrderedProduct obj)
        {
            ListOrderReadyStatusRequest preparedModel = new ListOrderReadyStatusRequest
            {
                Orders = new List<OrderReadyStatusRequest>()
            };


            // The confirmation is asked before the permission check; only a No answer stops here.
            // DefaultDesktopOnly shows the box on the default desktop.
            if (MessageBox.Show(Properties.Resources.DoYouReallyWantToMarkItAsReady, "",
                    MessageBoxButton.YesNo, MessageBoxImage.Asterisk, MessageBoxResult.Yes, MessageBoxOptions.DefaultDesktopOnly) == MessageBoxResult.No)
            {
                return;
            }

            if (!_accountStore.CurrentAccount.CanMakeAsReadyOrder)
            {
                MessageBox.Show(Properties.Resources.NoPermission);
                return;
            }
            // Set before the background work starts so the command is disabled until the
            // continuation resets it.
            IsExecuting = true;


            Task.Run(async () =>
            {
                // Builds one request per order currently in the list and sends them together as a
                // single batch.
                foreach (var eachOrder in Orders)
                {
                    preparedModel.Orders.Add(new OrderReadyStatusRequest
                    {
                        IsReady = true,
                        OrderId = eachOrder.OrderId,
                        OrderNumber = eachOrder.OrderNumber,
                    });
                }

                return await _orderApiService.SetOrdersListReadyStatus(preparedModel);
            })
                .ContinueWith(t =>
                {

                    // Reset before the result is read, so it is cleared whether the batch call
                    // returned true or false.
                    IsExecuting = false;
                    if (t.Result)
                    {
                        // On success the whole list is cleared, not only the orders that were put
                        // in the batch.
                        Application.Current.Dispatcher.Invoke(() => { Orders.Clear(); });
                    }
                });
        }

        /// <summary>
        /// Loads the initial list with the argument 50 passed to GetListOrderedProductDtos.
        /// IsExecuting is set on the calling thread and reset on the dispatcher in finally, and any
        /// exception is rethrown to the caller.
        /// </summary>
        public async Task LoadData()
        {
            IsExecuting = true;
            try
            {
                var orders = await _orderApiService.GetListOrderedProductDtos(50);
                IntializeData(orders);
            }
            catch (Exception)
            {

                throw;
            }
            finally
            {
                Application.Current.Dispatcher.Invoke(() => IsExecuting = false);
            }

        }

        /// <summary>
        /// Replaces the whole list. Unlike the created-or-updated handler, it maps each DTO and
        /// item one to one: items are not merged by ProductId and HereOrder orders are not skipped.
        /// </summary>
        public void IntializeData(IEnumerable<OrderedProductDto> orders)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                (Orders)?.Clear();

                foreach (var item in orders)
                {
                    var neworder = new Models.Infrastructure.OrderedProduct
                    {
                        Created = item.Created,
                        OrderId = item.OrderId,
                        OrderNumber = item.OrderNumber,
                        OrderItems =
                    item.OrderItems.Select(x => new Models.Infrastructure.OrderedProductItem
                    {
                        Count = x.Count,
                        Image = x.Image,
                        HasImage = x.HasImage,
                        IsReady = x.State == OrderItemState.UnderProccess,
                        OrderItemId = x.OrderItemId,
                        ProductId = x.ProductId,
                        ProductTitle = x.ProductTitle
                    })
                       .ToObservableCollection(),
                        CanMakeAsReady = _accountStore.CurrentAccount.CanMakeAsReadyOrder,
                        OrderType = item.OrderType,
                        TableNumber = item.TableNumber
                    };
                    Orders.Add(neworder);
                }
            });

        }





        /// <summary>
        /// Detaches the handlers attached in the constructor so the service no longer calls into
        /// this view model.
        /// </summary>
        public override void Dispose()
        {
            _signalRService.OrderCreatedOrUpdatedEvent -= OrderCreatedOrUpdatedEvent;
            _signalRService.OrderCancelOrCompleteEvent -= OrderCancelOrCompleteEvent;
        }
    }
}
