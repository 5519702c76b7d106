/*
 * Backs a screen for creating or editing an order that must be either house delivery or take-away.
 * The two commands keep the button styles and OrderType in step, and OrderType then decides three
 * things: what EnableOtherButtons returns, which V2 API call PlaceOrderInner makes, and which
 * completion view ExecuteCompleteOrderCommand opens. OnNavigateCompleted loads the type from the
 * incoming MultiOrder. It shows the type-selection buttons only when OrderId is 0. NavigatedBack
 * returns the multi-order area to the orders list.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Request;
using TelviDor.Shared.Responses;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Models;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Services;
using TelviDor.WPF.Services.Notification;
using TelviDor.WPF.State.Accounts;
using TelviDor.WPF.Stores;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using System;
using System.Threading.Tasks;

namespace TelviDor.WPF.ViewModels
{
    public class MultiOrderOperationViewModel : OrderOperationViewModelBase<MultiOrder>
    {
        private readonly IOrderApiV2Service _orderApiV2Service;
        private readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// Holds the enum default until a command or OnNavigateCompleted assigns it.
        /// </summary>
        private OrderType _orderType;
        public DelegateCommand MakeOrderTakeAwayCommand { get; set; }
        public DelegateCommand MakeOrderDeliverCommand { get; set; }
        public ControlTextAndPathStyle DeliverButton { get; set; } = new ControlTextAndPathStyle();
        public ControlTextAndPathStyle TakeAwayButton { get; set; } = new ControlTextAndPathStyle();

        public OrderType OrderType
        {
            get
            {
                return _orderType;

            }
            set
            {
                // SetProperty runs the callback only when the value really changes. The callback
                // raises EnableOtherButtons, which is computed from OrderType and has no setter of
                // its own to notify bindings.
                SetProperty(ref _orderType, value, () => OnPropertyChanged(nameof(EnableOtherButtons)));
            }
        }

        /// <summary>
        /// Any other OrderType value, for example one loaded from the model in OnNavigateCompleted,
        /// makes this false.
        /// </summary>
        public bool EnableOtherButtons => OrderType == OrderType.HouseDelivery
                                        || OrderType == OrderType.TakeAway;

        /// <summary>
        /// Plain auto-property with no change notification, so whoever sets it must raise
        /// PropertyChanged by hand, as OnNavigateCompleted does.
        /// </summary>
        public bool ShowOrderTypeSelectingButtons { get; set; }

        public MultiOrderOperationViewModel(
            ProductCategoryStore productCategoryStore,
            VATStore vATStore,
            GlobalApplicationSettingStore globalApplicationSettingStore,
            SignalRService signalRService,
            KeyDownUpStore keyDownUpStore,
            IAccountStore accountStore,
            IDialogNavigationService dialogNavigationService,
            IOrderApiService orderApiService,
            IOrderApiV2Service orderApiV2Service,
            IServiceProvider serviceProvider,
            IPrintService printService,
            IOrderTypePercentApiService orderTypePercentApiService,
            IApplicationSettingService applicationSettingService,
            INotificationService notificationService,
            CalcNavigationStore calcNavigationStore,
            ILogger<MultiOrderOperationViewModel> logger) 
            : base(accountStore,
                  dialogNavigationService,
                  orderApiService,
                  applicationSettingService,
                  printService,
                  orderTypePercentApiService,
                  logger,
                  notificationService,
                  vATStore,
                  signalRService,
                  globalApplicationSettingStore,
                  calcNavigationStore,
                  productCategoryStore,
                  keyDownUpStore)
        {
            _orderApiV2Service = orderApiV2Service;
            _serviceProvider = serviceProvider;
            MakeOrderTakeAwayCommand = new DelegateCommand(ExecuteMakeOrderTakeAwayCommand);
            MakeOrderDeliverCommand = new DelegateCommand(ExecuteMakeOrderDeliverCommand);

            // Both buttons start inactive, so neither looks selected until a command runs.
            DeliverButton.SetActive(false);
            TakeAwayButton.SetActive(false);

        }

        private void ExecuteMakeOrderDeliverCommand()
        {
            // Each handler sets exactly one button active and a matching OrderType, so the style
            // and the value cannot drift apart.
            DeliverButton.SetActive(true);
            TakeAwayButton.SetActive(false);
            OrderType = OrderType.HouseDelivery;
        }

        private void ExecuteMakeOrderTakeAwayCommand()
        {
            DeliverButton.SetActive(false);
            TakeAwayButton.SetActive(true);
            OrderType = OrderType.TakeAway;
        }

        public override void NavigatedBack()
        {
            // Swaps the multi-order navigation store's current view for the orders list. This
            // method is also handed to the completion view as its back callback.
            var multiOrderStore = _serviceProvider.GetRequiredService<MultiOrderNavigationStore>();
            var viewModel = _serviceProvider.GetRequiredService<MultiOrdersListViewModel>();
            multiOrderStore.CurrentViewModel = viewModel;
        }

        protected override async Task<Result<OrderDtoResponse>> PlaceOrderInner(OrderAndPayment orderAndPayment)
        {
            Result<OrderDtoResponse> result = new Result<OrderDtoResponse>();
            // A positive Id takes the update path, which also sends the removed items and
            // payments. Otherwise a create request is built that carries neither.
            if(orderAndPayment.Order.Id > 0)
            {
                var dto = new OrderDTO
                {
                    Order = orderAndPayment.Order,
                    RemovedOrderItems = Cart.RemovedProducts.Build(orderAndPayment.Order.Id, WorkerId),
                    CommentToKitchen = Cart.KitchenComment,
                    InstantlyCompleteOrder = InstantlyCompleteOrder,
                    PaymentOrderDtos = orderAndPayment.OrderPayments
                };

                // Only these two types select a call. For any other OrderType, result stays the
                // empty Result created above, but the DTO is still logged.
                if (OrderType == OrderType.HouseDelivery)
                {
                    result = await _orderApiV2Service.UpdateDevilerOrder(dto);
                }

                if (OrderType == OrderType.TakeAway)
                {
                    result = await _orderApiV2Service.UpdateTakeAwayOrder(dto);
                }


                _logger.LogJson(LogLevel.Information, "На кухню 'Собой/Доставка' ", dto);
            }
            else
            {
                // The create request sends only the order, the kitchen comment and the
                // instant-completion flag.
                var req = new CreateOrderDesktopRequest
                {
                    CommentToKitchen = Cart.KitchenComment,
                    Order = orderAndPayment.Order,
                    InstantlyCompleteOrder = InstantlyCompleteOrder
                };

                if (OrderType == OrderType.HouseDelivery)
                {
                    result = await _orderApiV2Service.CreateDeliverOrder(req);
                }

                if (OrderType == OrderType.TakeAway)
                {
                    result = await _orderApiV2Service.CreateTakeAwayOrder(req);
                }

                _logger.LogJson(LogLevel.Information, "На кухню 'Собой/Доставка' ", req);
            }


            return result;
        }

        /// <summary>
        /// Exposes the selected type to the base class through its override hook.
        /// </summary>
        protected override OrderType GetOrderType()
        {
            return OrderType;
        }

        protected override void ExecuteCompleteOrderCommand()
        {
            CompleteOrderViewModelBase completeOrderViewModelBase = null;

            // The completion view is chosen to match the order type: delivery and take-away each
            // have their own view model.
            if (OrderType == OrderType.HouseDelivery)
            {
                completeOrderViewModelBase = _serviceProvider.GetRequiredService<DeliverOrderCompleteViewModel>();
            }

            if (OrderType == OrderType.TakeAway)
            {
                completeOrderViewModelBase = _serviceProvider.GetRequiredService<CompleteTakeAwayOrderViewModel>();
            }

            // The store is switched first, then OnNavigatedTo passes in the cart and
            // NavigatedBack, so the completion view can return to the orders list when it
            // finishes.
            var store = _serviceProvider.GetRequiredService<CartNavigationStore>();
            store.CurrentViewModel = completeOrderViewModelBase;
            completeOrderViewModelBase.OnNavigatedTo(new OrderNavigationParameter(Cart, NavigatedBack, null));
        }

        protected override void OnNavigateCompleted(MultiOrder model)
        {
            // Setting through the property also notifies EnableOtherButtons. The button styles are
            // not changed here, so both stay inactive after loading.
            OrderType = model.OrderType;
            ShowOrderTypeSelectingButtons = model.OrderId == 0;
            OnPropertyChanged(nameof(ShowOrderTypeSelectingButtons));

        }
    }
}
