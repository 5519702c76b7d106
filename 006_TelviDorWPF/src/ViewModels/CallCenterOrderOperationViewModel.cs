/*
 * Drives the call-center order editing screen on top of the shared order-operation base.
 * OnNavigatedTo loads the order, or builds an empty one, on a background task, fills the cart, and
 * then asks the food-point store to load food points. When the store raises FoodPointsLoaded, a
 * food point is selected from the list. The continuation then builds the ordered-product rows,
 * flags the ones listed as not enough at the food point, and updates totals on the UI dispatcher.
 * Submitting needs both the base's conditions and a connected selected food point. Count edits
 * from the calculator popup update the cart, the menu grid counts and Total.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Models;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Models.ViewModels;
using TelviDor.WPF.Services;
using TelviDor.WPF.Services.Notification;
using TelviDor.WPF.State.Accounts;
using TelviDor.WPF.Stores;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.ViewModels
{
    public class CallCenterOrderOperationViewModel : OrderOperationViewModelBase<CallCenterOrder>
    {
        private readonly FoodPointStateStore _foodPointStateStore;
        private readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// Article ids from the order's not-enough list. The field is null until OnNavigatedTo,
        /// which turns null into an empty sequence and keeps any earlier value.
        /// </summary>
        private IEnumerable<int> _notEnoughProducts;
        private FoodPointConnectionState _selectedFoodPoint;
        private bool _foodPointReloading;

        public IEnumerable<FoodPointConnectionState> FoodPoints => _foodPointStateStore.FoodPoints;
        public FoodPointConnectionState SelectedFoodPoint
        {
            get { return _selectedFoodPoint; }
            set
            {
                // SelectedFoodPointChanged runs after SetProperty so the store receives the new
                // value. It runs even when the value did not change.
                SetProperty(ref _selectedFoodPoint, value);
                SelectedFoodPointChanged();
                OnPropertyChanged(nameof(CanSubmit));
            }
        }

        public override bool CanSubmit
        {
            get
            {
                if (!base.CanSubmit)
                {
                    return false;
                }

                // Submission is blocked by a null selection or a disconnected food point. The
                // SelectedFoodPoint setter raises the CanSubmit notification so the UI re-reads
                // this.
                if (SelectedFoodPoint == null || !SelectedFoodPoint.IsConnected)
                {
                    return false;
                }

                return true;
            }
        }

        public bool FoodPointReloading
        {
            get { return _foodPointReloading; }
            set { SetProperty(ref _foodPointReloading, value); }
        }

        public DelegateCommand ReloadFoodPoints { get; set; }

        public CallCenterOrderOperationViewModel(VATStore vATStore, ProductCategoryStore productCategoryStore,
        GlobalApplicationSettingStore globalApplicationSettingStore, CalcNavigationStore calcNavigationStore,
        FoodPointStateStore foodPointStateStore, SignalRService signalRService, KeyDownUpStore keyDownUpStore, IAccountStore accountStore, IDialogNavigationService dialogNavigationService, IOrderApiService orderApiService, IServiceProvider serviceProvider, IPrintService printService, IOrderTypePercentApiService orderTypePercentApiService, IApplicationSettingService applicationSettingService, INotificationService notificationService, ILogger<CallCenterOrderOperationViewModel> logger) : base(accountStore, dialogNavigationService, orderApiService, applicationSettingService, printService, orderTypePercentApiService, logger, notificationService, vATStore, signalRService, globalApplicationSettingStore, calcNavigationStore, productCategoryStore, keyDownUpStore)
        {
            ReloadFoodPoints = new DelegateCommand(ExecuteReloadFoodPoints);
            _foodPointStateStore = foodPointStateStore;
            _serviceProvider = serviceProvider;
            // The subscription is paired with the unsubscribe in Dispose. While it is attached,
            // the store holds a reference to this view model through the handler.
            _foodPointStateStore.FoodPointsLoaded += FoodPointsLoaded;
        }

        private void ExecuteReloadFoodPoints()
        {
            // A click that arrives while a reload is still running is ignored, so reloads never
            // overlap.
            if (FoodPointReloading)
            {
                return;
            }

            FoodPointReloading = true;

            Task.Run(async () =>
            {
                try
                {
                    await _foodPointStateStore.ReloadFoodPoints();
                }
                finally
                {
                    // The reset is in finally so a failed reload still clears the flag. It goes
                    // through the dispatcher because this code runs on a pool thread.
                    Application.Current.Dispatcher.Invoke(() => FoodPointReloading = false);
                }
            });
        }

        private void FoodPointsLoaded()
        {
            // A FoodPointId of 0 means the cart has no food point yet, so the first connected one
            // is picked. Otherwise the cart's own food point is looked up by id, which gives null
            // if the list no longer contains it.
            if (Cart.FoodPointId == 0)
            {
                SelectedFoodPoint = FoodPoints.FirstOrDefault(f => f.IsConnected);
            }
            else
            {
                SelectedFoodPoint =
                    FoodPoints.FirstOrDefault(f => f.Id == Cart.FoodPointId);
            }

            // Raised after the selection so the bound list shows the reloaded items.
            OnPropertyChanged(nameof(FoodPoints));
        }

        protected override void FillProducts(IEnumerable<ProductResponse> products)
        {
            Products = new ObservableCollection<ProductViewModel>();
            foreach (var product in products)
            {
                // Only new cart lines (OrderItemId 0) for this product are counted. For example,
                // new lines of 2 and 1 give a grid count of 3, and saved items add nothing.
                var countInOrderItem = Cart.OrderItems
                    .Where(x => x.OrderItemId == 0)
                    .Where(x => x.Product.Id == product.Id)
                    .Sum(x => x.Count);

                var price = product.Price;
                // decimal.MinValue here acts as a marker for "remainder not tracked", and other
                // code compares against exactly this value.
                var remainder = decimal.MinValue;
                var prod = new ProductViewModel(product.Id, product.Title, price, 0,
                    string.Empty, string.Empty, string.Empty, product.UseLabel)
                {
                    GroupNumber = CurrentGroupNumber,
                    PhotoPath = product.ProductPhotos.FirstOrDefault()?.PhotoPath,
                    RemainderInWarehouse = remainder,
                    InitialRemainder = remainder,
                    ArticulId = product.ArticulId,
                    UseInServicePercentage = product.UseInServicePercentage
                };

                prod.Count = (double)countInOrderItem;
                Products.Add(prod);
            }
        }
        
        protected override void ExecuteCompleteOrderCommand()
        {
            // Both objects come from the container. The cart area is switched to the completion
            // view model before that model receives the current cart.
            var callCenterOrder = _serviceProvider.GetRequiredService<CallCenterOrderCompleteViewModel>();
            var cartStore = _serviceProvider.GetRequiredService<CartNavigationStore>();
            cartStore.CurrentViewModel = callCenterOrder;
            callCenterOrder.OnNavigatedTo(new OrderNavigationParameter(Cart, null, null));
        }

        private void SelectedFoodPointChanged()
        {
            _foodPointStateStore.SelectedFoodPoint = SelectedFoodPoint;
        }

        public override void OnNavigatedTo(CallCenterOrder model)
        {
            // Shared by the background task and the continuation. The continuation reads it after
            // the task ends and does nothing if it is still null.
            OrderWithRemovedOrderItemDto order = null;

            Task.Run(async () =>
            {
                // An OrderId of 0 means a new order. An empty call-center order is built without
                // calling the API, and no not-enough list is read.
                if (model.OrderId == 0)
                {
                    order = new OrderWithRemovedOrderItemDto
                    {
                        OrderItems = new List<OrderItemDto>(),
                        OrderType = OrderType.CallCenter,
                    };
                }
                else
                {
                    order = await _orderApiService.GetOrderWithRemovedOrderItems(model.OrderId);

                    if (!string.IsNullOrWhiteSpace(order.NotEnoughInFoodPointProductsId))
                    {
                        // Empty entries are dropped. An entry that fails to parse becomes 0,
                        // because TryParse leaves its out value at 0; for example, "12,,x" gives
                        // 12 and 0. The query is lazy and is re-run each time it is enumerated.
                        _notEnoughProducts = order.NotEnoughInFoodPointProductsId.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                            .Select(x =>
                            {
                                int.TryParse(x, out var articulId);

                                return articulId;
                            });
                    }
                }

                _notEnoughProducts = _notEnoughProducts ?? Enumerable.Empty<int>();

                SetCurrentGroupNumber(order);

                // SetCurrentGroupNumber runs first because the cart takes CurrentGroupNumber right
                // after the order is set.
                Cart.SetOrder(order)
                    .SetGroupNumber(CurrentGroupNumber)
                    .SetDefaultHall();

                // This is awaited after the cart is filled, so a FoodPointsLoaded raised during
                // loading reads this order's FoodPointId.
                await _foodPointStateStore.LoadFoodPoints();
            })
            .ContinueWith(t =>
            {
                // A faulted task or a missing order leaves the screen unchanged. Reading
                // t.Exception marks the fault as observed.
                if (t.Exception != null || order == null)
                {
                    return;
                }

                // Rows are built from the saved items, the account's removal permission and the
                // order's removed items.
                var models = order.OrderItems.Build(_accountStore.CurrentAccount.CanRemoveOrderItem, order.RemovedOrderItems, null);
                var list = models.ToList();

                // Only the first row whose ArticulId matches each listed id is flagged as invalid.
                foreach (var id in _notEnoughProducts)
                {
                    var product = list.FirstOrDefault(x => x.ArticulId == id);
                    if (product != null)
                    {
                        product.IsInvalid = true;
                    }
                }

                OrderedProducts = new ObservableCollection<ProductViewModel>(list);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Total is the sum of count times price over the loaded items, for example 2 ×
                    // 150 + 1 × 80 = 380. It is set on the UI thread together with the CanSubmit
                    // and CanPrint notifications.
                    Total = order.OrderItems.Sum(x => (decimal)x.Count * x.Price);
                    OnPropertyChanged(nameof(CanSubmit));
                    OnPropertyChanged(nameof(CanPrint));
                });
                Cart.IncludeDeliveryPrice = IncludeDeliveryPrice;
            });
        }

        protected override void CountCalcClosed(ModelDialogParameter<TotalModel> model)
        {
            // Nothing changes unless the popup was confirmed with a positive count. A cancelled
            // popup and a zero or negative entry are both ignored.
            if (model.IsSuccess)
            {
                if (model.Value.Total > decimal.Zero)
                {
                    var totalAlreadyOrders = OrderedProducts
                   .Where(x => x.Id == _selectedProductForChangeCount.Id)
                       .Sum(x => x.Count);

                    var remainder = decimal.MinValue;
                    var totalInPopup = (double)model.Value.Total;
                    var countFromGrid = _selectedProductForChangeCount.Count;
                    // The resulting total across all rows of this product. For example, 3 across
                    // rows, 2 in this row and 5 entered give 3 − 2 + 5 = 6.
                    var totalOrders = totalAlreadyOrders - countFromGrid + totalInPopup;
                    if (remainder != decimal.MinValue && totalOrders > (double)remainder)
                    {
                        return;
                    }

                    var orderProductPrice = _selectedProductForChangeCount.OrderProductPrice;
                    Total -= orderProductPrice;
                    // An unchanged count also takes this branch. A row in the current group is
                    // updated in place. A row from an earlier group keeps its count, and a copy
                    // with the new count is added to the current group.
                    if (totalInPopup >= countFromGrid)
                    {
                        if (_selectedProductForChangeCount.GroupNumber == CurrentGroupNumber)
                        {
                            _selectedProductForChangeCount.Count = totalInPopup;
                        }
                        else
                        {
                            var product = new ProductViewModel(_selectedProductForChangeCount);
                            product.ArticulId = _selectedProductForChangeCount.ArticulId;
                            product.GroupNumber = CurrentGroupNumber;
                            product.Count = totalInPopup;
                            product.CanRemoveProduct = _accountStore.CurrentAccount.CanRemoveOrderItem;
                            OrderedProducts.Add(product);
                        }

                        // The cart receives the popup value together with the originally selected
                        // row, even when a copy was added.
                        Cart.ProductCountChangeWhenAddCount(_selectedProductForChangeCount, model.Value.Total);
                    }

                    if (totalInPopup < countFromGrid)
                    {
                        // When lowering, the popup value is the row's new count and the cart takes
                        // away the difference. For example, 5 in the grid and 2 entered leaves 2,
                        // and 3 is taken away.
                        var restCount = ((decimal)countFromGrid) - model.Value.Total;
                        Cart.ProductCountChangeWhenRemoveCount(_selectedProductForChangeCount, (decimal)countFromGrid, restCount);
                        _selectedProductForChangeCount.Count = totalInPopup;
                    }

                    // The menu grid row for the same product is synced to the cart's new lines
                    // only (OrderItemId 0). If a remainder is tracked, it is lowered too; for
                    // example, an initial 10 with 3 in new lines leaves 7.
                    if (Products != null)
                    {
                        var product = Products.FirstOrDefault(x => x.Id == _selectedProductForChangeCount.Id);
                        if (product != null)
                        {
                            var totalCurrentOrders = Cart
                                .OrderItems
                                .Where(x => x.OrderItemId == 0)
                                .Where(z => z.Product?.Id == product.Id)
                                .Sum(z => z.Count);

                            product.Count = (double)totalCurrentOrders;
                            if (product.InitialRemainder != decimal.MinValue)
                            {
                                product.RemainderInWarehouse = product.InitialRemainder - totalCurrentOrders;
                            }
                        }
                    }

                    // Total is recomputed from every row, so added copies and changed counts are
                    // all included.
                    Total = OrderedProducts.Sum(x => x.OrderProductPrice);
                }
            }
        }

        public override void Dispose()
        {
            // Undoes the constructor's subscription before the base disposes.
            _foodPointStateStore.FoodPointsLoaded -= FoodPointsLoaded;
            base.Dispose();
        }
    }
}
