using TelviDor.Domain.Entities;
using TelviDor.WPF.Models.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Prism.Commands;
using System;
using System.Linq.Expressions;

namespace TelviDor.WPF.ViewModels
{
    /// <summary>
    /// ViewModel for Take-Away and Delivery orders
    /// Handles order type selection (Takeaway/Delivery)
    /// </summary>
    public class TakeAwayAndDeliveryOrderOperationViewModel : OrderOperationViewModelBase<TakeAwayAndDeliveryOrder>
    {
        private OrderType? _selectedOrderType;
        private bool _canChangeOrderType = true;

        public TakeAwayAndDeliveryOrderOperationViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            // Both selection commands are enabled only while CanChangeOrderType is true, and they
            // re-query whenever that property changes.
            SelectTakeAwayCommand = new DelegateCommand(
                ExecuteSelectTakeAway,
                CanSelectOrderType)
                .ObservesProperty(() => CanChangeOrderType);

            SelectDeliverCommand = new DelegateCommand(
                ExecuteSelectDeliver,
                CanSelectOrderType)
                .ObservesProperty(() => CanChangeOrderType);
        }

        #region Properties

        /// <summary>
        /// Currently selected order type (Takeaway or Deliver)
        /// Returns null if not selected yet
        /// </summary>
        public OrderType? SelectedOrderType
        {
            get => _selectedOrderType;
            set
            {
                // Prevent changing if locked
                if (!CanChangeOrderType && _selectedOrderType.HasValue)
                    return;

                // The change notifications and the cart write below run on every accepted set,
                // even when the value is unchanged.
                SetProperty(ref _selectedOrderType, value);
                RaiseOrderTypeChanged();

                // Save to Cart
                if (_selectedOrderType.HasValue)
                {
                    // Only a non-null selection reaches the cart, so setting null leaves
                    // Cart.OrderType at its previous value.
                    Cart.OrderType = _selectedOrderType.Value;
                    SetInstantlyCompletePropertyData();
                }
            }
        }

        /// <summary>
        /// Whether the order type can be changed
        /// False for existing orders
        /// </summary>
        public bool CanChangeOrderType
        {
            get => _canChangeOrderType;
            private set => SetProperty(ref _canChangeOrderType, value);
        }

        /// <summary>
        /// Whether Takeaway is selected
        /// </summary>
        public bool IsTakeAwaySelected => SelectedOrderType == OrderType.Takeaway;

        /// <summary>
        /// Whether Delivery is selected
        /// </summary>
        public bool IsDeliverSelected => SelectedOrderType == OrderType.Delivery;

        /// <summary>
        /// Whether any order type is selected (required to proceed)
        /// </summary>
        public bool IsOrderTypeSelected => SelectedOrderType.HasValue;

        /// <summary>
        /// Whether to show order type selector UI
        /// True for new orders, false for existing ones
        /// </summary>
        public bool ShowOrderTypeSelector => CanChangeOrderType;

        #endregion

        #region Commands

        public DelegateCommand SelectTakeAwayCommand { get; }
        public DelegateCommand SelectDeliverCommand { get; }

        #endregion

        #region Command Can Execute

        private bool CanSelectOrderType()
        {
            return CanChangeOrderType;
        }
        #endregion

        #region Command Execute

        private void ExecuteSelectTakeAway()
        {
            SelectedOrderType = OrderType.Takeaway;
        }

        private void ExecuteSelectDeliver()
        {
            SelectedOrderType = OrderType.Delivery;
        }

        private void RaiseOrderTypeChanged()
        {
            OnPropertyChanged(nameof(IsTakeAwaySelected));
            OnPropertyChanged(nameof(IsDeliverSelected));
            OnPropertyChanged(nameof(IsOrderTypeSelected));
            // ShowOrderTypeSelector is raised here because it mirrors CanChangeOrderType, which
            // NavigatedFrom may change right after a selection.
            OnPropertyChanged(nameof(ShowOrderTypeSelector));

            // Trigger command re-evaluation
            PlaceOrderCommand.RaiseCanExecuteChanged();
            CompleteOrderCommand.RaiseCanExecuteChanged();
        }
        #endregion

        #region Abstract Method Implementations

        /// <summary>
        /// Get the OrderType - required by base class interface
        /// Falls back to Takeaway when nothing is selected
        /// </summary>
        public override OrderType GetOrderType()
        {
            // Callers always get a concrete type. An order with nothing selected reports Takeaway,
            // although placing and completing stay blocked until a type is chosen.
            return SelectedOrderType ?? OrderType.Takeaway;
        }
        /// <summary>
        /// Additional validation: order type must be selected
        /// </summary>
        protected override bool AdditionalCanPlaceOrderCheck()
        {
            return IsOrderTypeSelected;
        }

        /// <summary>
        /// Additional validation: order type must be selected
        /// </summary>
        protected override bool AdditionalCanGoToCompleteViewCheck()
        {
            return IsOrderTypeSelected;
        }

        /// <summary>
        /// Initialize order type from existing order
        /// Called when navigating to edit an existing order
        /// </summary>
        public override void NavigatedFrom(IFromOrderViewModel<TakeAwayAndDeliveryOrder> fromOrderViewModel)
        {
            // The base navigation runs first, so Cart is set before the type setter below writes
            // to it.
            base.NavigatedFrom(fromOrderViewModel);

            var existingOrder = fromOrderViewModel.Param;

            // Null or initial parameters are treated as a new order. Only a persisted order loads
            // its type and locks the selector.
            if (existingOrder != null && !existingOrder.IsInitial)
            {
                // Load existing order type
                SelectedOrderType = existingOrder.OrderType;

                // Lock order type change for existing orders
                CanChangeOrderType = false;
            }
            else
            {
                // New order - allow selection
                SelectedOrderType = null;
                CanChangeOrderType = true;
            }
        }
        #endregion

        #region Override ExecuteCompleteOrderCommand

        /// <summary>
        /// Navigate to complete view after ensuring order type is selected
        /// </summary>
        protected override void ExecuteCompleteOrderCommand()
        {
            // This repeats the can-execute check because the method can still be reached directly
            // while no type is selected.
            if (!IsOrderTypeSelected)
                return;

            // Navigate based on order type
            if (SelectedOrderType == OrderType.Delivery)
            {
                // Go to DeliverOrderCompleteViewModel
                var viewModel = _serviceProvider.GetRequiredService<DeliverOrderCompleteViewModel>();
                var cartNavigationStore = _serviceProvider.GetRequiredService<Stores.CartNavigationStore>();

                // The target view becomes current before it receives its parameters, so its
                // NavigatedFrom runs while it is already displayed.
                cartNavigationStore.CurrentViewModel = viewModel;
                viewModel.NavigatedFrom(new OrderNavigationParameter(
                    cart: Cart,
                    fromOrderViewModel: this,
                    fromViewModel: FromViewModel,
                    autoNavigateNewPaymentView: false));
            }
            else
            {
                // Go to standard CompleteOrderViewModelBase
                var viewModel = _serviceProvider.GetRequiredService<CompleteOrderViewModelBase>();
                var cartNavigationStore = _serviceProvider.GetRequiredService<Stores.CartNavigationStore>();

                cartNavigationStore.CurrentViewModel = viewModel;
                viewModel.NavigatedFrom(new OrderNavigationParameter(
                    cart: Cart,
                    fromOrderViewModel: this,
                    fromViewModel: FromViewModel,
                    autoNavigateNewPaymentView: AutoNavigateNewPaymentView));
            }
        }
        #endregion
    }

}
