/*
 * Completes call-center orders by overriding the hooks of CompleteOrderViewModelBase. The user
 * chooses delivery or take-away, cash or card, and a food point. Each change to these, or to the
 * customer phone or address, raises CanPay, which depends on CanPayAction. PostOrder builds one
 * OrderDTO with the customer data and a single payment for the whole amount, then creates or
 * updates the order. OnSuccess switches the call-center store to the orders list and closes the
 * calculator and cart stores. Connection changes for the chosen food point arrive through
 * FoodPointStateStore.StateChanged, and Dispose unsubscribes from that event.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Extensions;
using TelviDor.Shared.Models;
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
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.ViewModels
{
    public class CallCenterOrderCompleteViewModel : CompleteOrderViewModelBase
    {
        private readonly FoodPointStateStore _foodPointStateStore;
        private readonly IServiceProvider _serviceProvider;
        private FoodPointConnectionState _selectedFoodPoint;

        private List<EnumItem<OrderType>> _orderTypes;
        private List<EnumItem<PaymentMethod>> _paymentMethods;
        private EnumItem<OrderType> _selectedOrderType;
        private EnumItem<PaymentMethod> _selectedPaymentMethod;

        public FoodPointConnectionState SelectedFoodPoint
        {
            get => _selectedFoodPoint; set
            {
                SetProperty(ref _selectedFoodPoint, value);
                // The CanPayAction result is discarded here. Raising CanPay is what makes bindings
                // re-evaluate payability.
                CanPayAction(); OnPropertyChanged(nameof(CanPay));
            }
        }

        public IEnumerable<EnumItem<OrderType>> OrderTypes => _orderTypes;
        public IEnumerable<EnumItem<PaymentMethod>> PaymentMethods => _paymentMethods;
        public EnumItem<OrderType> SelectedOrderType
        {
            get => _selectedOrderType;
            set => SetProperty(ref _selectedOrderType, value, () =>
            {
                CanPayAction();
                OnPropertyChanged(nameof(CanPay));
            });
        }

        public EnumItem<PaymentMethod> SelectedPaymentMethod
        {
            get => _selectedPaymentMethod;
            set => SetProperty(ref _selectedPaymentMethod, value, () =>
            {
                CanPayAction();
                OnPropertyChanged(nameof(CanPay));
            });
        }

        public string KitchenComment { get; set; }

        public CallCenterOrderCompleteViewModel(VATStore vATStore,
            CalcNavigationStore calcNavigationStore,
            CartNavigationStore cartNavigationStore,
            FoodPointStateStore foodPointStateStore,
            IDialogNavigationService dialogNavigationService,
            IOrderApiService orderApiService,
            IPrintService printService,
            IAccountStore accountStore,
            ICustomerApiService customerApiService,
            IServiceProvider serviceProvider,
            IOrderNumberApiService orderNumberApiService,
            IOrderTypePercentApiService orderTypePercentApiService,
            IOrderApiV2Service orderApiV2Service,
            IApplicationSettingService applicationSettingService,
            IApplicationVisibilityController applicationVisibilityController,
            INotificationService notificationService,
            ILogger<CallCenterOrderCompleteViewModel> logger)
            : base(vATStore,
                  calcNavigationStore,
                  cartNavigationStore,
                  dialogNavigationService,
                  orderApiService,
                  orderApiV2Service,
                  accountStore,
                  customerApiService,
                  orderNumberApiService,
                  applicationSettingService,
                  printService,
                  orderTypePercentApiService,
                  applicationVisibilityController,
                  notificationService,
                  logger)
        {
            _foodPointStateStore = foodPointStateStore;
            _serviceProvider = serviceProvider;

            // The initial food point comes from the shared store, so CanPay is raised once during
            // construction.
            SelectedFoodPoint = foodPointStateStore.SelectedFoodPoint;

            foodPointStateStore.StateChanged += FoodPointStateStore_StateChanged;

            // Only Delivery and TakeAway are offered. GetOrderType falls back to CallCenter only
            // while nothing is selected.
            _orderTypes = new List<EnumItem<OrderType>>()
            {
                new EnumItem<OrderType>(Properties.Resources.Deliver, OrderType.Delivery),
                new EnumItem<OrderType>(Properties.Resources.Take_Away, OrderType.TakeAway),
            };

            _paymentMethods = new List<EnumItem<PaymentMethod>>()
            {
                new EnumItem<PaymentMethod>(Properties.Resources.Cash, PaymentMethod.Cash),
                new EnumItem<PaymentMethod>(Properties.Resources.Card, PaymentMethod.Card)
            };

            OnPropertyChanged(nameof(OrderTypes));
        }

        public override async Task Print(OrderDtoResponse order)
        {
            // This prints the Cart, not the order returned by the server, and only when
            // PrintCallCenterOrder is enabled.
            if (_applicationSettingService.ApplicationSetting.PrintCallCenterOrder)
            {
                await _printService.PrintOrder(Cart);
            }
        }

        public override async Task<Result<OrderDtoResponse>> PostOrder(OrderAndPayment orderAndPayment,
            Customer customer, CustomerAddress customerAddress)
        {
            var order = orderAndPayment.Order;
            // The selected order type, payment method and food point are dereferenced without
            // checks. CanPayAction returns true only when all three are set.
            order.OrderType = SelectedOrderType.Type;
            order.Closed = DateTime.MinValue;
            order.ArticulId = Cart.ArticulId;
            order.FoodPointId = SelectedFoodPoint.Id;

            // This replaces any existing payments with one entry covering ToPay. For example,
            // ToPay 1200 by card becomes a single card payment of 1200.
            orderAndPayment.OrderPayments = new()
            {
                new()
                {
                    PaymentMethod = SelectedPaymentMethod.Type,
                    OrderId = order.Id,
                    PaymentAmount = ToPay
                }
            };

            var packet = new OrderDTO()
            {
                CustomerOrderDto = new()
                {
                    CustomerAddress = customerAddress?.Address,
                    CustomerPhoneNumber = customer.PhoneNumber,
                    CustomerName = customer.FIO,
                    DeliveryPrice = DeliverPrice,
                },
                Order = order,
                RemovedOrderItems = Cart.RemovedProducts.Build(order.Id, WorkerId),
                CommentToKitchen = KitchenComment,
                InstantlyCompleteOrder = InstantlyCompleteOrder,
                PaymentOrderDtos = orderAndPayment.OrderPayments,
            };

            _logger.LogJson(LogLevel.Information, "Создание кол центр заказа", packet);

            // An Id of 0 marks an order the server has not stored yet, so it is created. Any other
            // Id is sent as an update.
            if (order.Id == 0)
            {
                return await _orderApiV2Service.CreateCallCenterOrder(packet);
            }

            return await _orderApiV2Service.UpdateCallCenterOrder(packet);
        }

        public override Task OnSuccess()
        {
            var stores = _serviceProvider.GetRequiredService<CallCenterNavigationStore>();
            var viewModel = _serviceProvider.GetRequiredService<CallCenterOrdersListViewModel>();
            // Assigning the store's CurrentViewModel makes CallCenterLayoutViewModel raise
            // ContentViewModel, which shows the orders list.
            stores.CurrentViewModel = viewModel;
            _calcNavigationStore.Close();
            _cartNavigationStore.Close();
            return Task.CompletedTask;
        }

        public override int? TableId()
        {
            return null;
        }

        public override OrderType GetOrderType()
        {
            if (SelectedOrderType != null)
            {
                return SelectedOrderType.Type;
            }

            return OrderType.CallCenter;
        }

        /// <summary>
        /// The checks run in order, and the first one that fails returns false. For example,
        /// Delivery with a phone number but both address texts blank gives false. TakeAway with a
        /// phone number and a connected food point gives true. Any other order type gives false.
        /// </summary>
        public override bool CanPayAction()
        {
            if (SelectedOrderType == null)
            {
                return false;
            }

            if (SelectedPaymentMethod == null)
            {
                return false;
            }

            if (SelectedFoodPoint == null || !SelectedFoodPoint.IsConnected)
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(CustomerPhoneNumber))
            {
                return false;
            }

            if(SelectedOrderType.Type == OrderType.Delivery)
            {
                // Either a typed address or a chosen saved address is enough.
                if(!string.IsNullOrWhiteSpace(CustomerTextAddress) || !string.IsNullOrWhiteSpace(CustomerAddressDisplayText))
                {
                    return true;
                }

                return false;
            }

            if(SelectedOrderType.Type == OrderType.TakeAway)
            {
                return true;
            }

            return false;
        }

        protected override void CustomerAddressChanged()
        {
            OnPropertyChanged(nameof(CanPay));
        }

        protected override void CustomerPhoneNumberChanged()
        {
            OnPropertyChanged(nameof(CanPay));
        }

        public override Task OnNavigating()
        {
            // Invoke runs synchronously on the UI thread, because these setters raise
            // notifications that bound controls observe.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // A cart whose order type is neither Delivery nor TakeAway leaves the selection
                // null, which keeps CanPay false.
                SelectedOrderType = _orderTypes.FirstOrDefault(x=>x.Type == Cart.OrderType);

                var payment = Cart.PaymentOrderDtos.FirstOrDefault();
                // Only the first existing payment is used. A cart with no payments defaults to
                // cash.
                PaymentMethod paymentMethod = payment == null ? PaymentMethod.Cash : payment.PaymentMethod;
                SelectedPaymentMethod = _paymentMethods.FirstOrDefault(x => x.Type == paymentMethod);
            });

            return Task.CompletedTask;
        }

        private void FoodPointStateStore_StateChanged(CompanyConnection fp)
        {
            // Events for other food points are ignored. For the selected food point, its
            // IsConnected flag is updated on the UI thread and CanPay is re-raised.
            if (SelectedFoodPoint != null && SelectedFoodPoint.Id == fp.Id)
            {
                Application.Current.Dispatcher.Invoke(() => { SelectedFoodPoint.IsConnected = fp.IsConnected; OnPropertyChanged(nameof(CanPay)); });
            }
        }

        public override void Dispose()
        {
            // Unsubscribing keeps the store's event from holding this view model alive after
            // disposal.
            _foodPointStateStore.StateChanged -= FoodPointStateStore_StateChanged;
            base.Dispose();
        }
    }
}
