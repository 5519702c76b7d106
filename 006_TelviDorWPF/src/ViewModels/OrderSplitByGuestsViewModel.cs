/*
 * Drives a dialog that splits an order's cart items between guests. When opened, it loads the cart
 * into a SplitOrderByGuestStore, which holds the first guest, the other guests and the selected
 * guest's items. The view's commands move, separate or return items and add or remove guests
 * through that store, and after each edit CanSplitOrderBetweenGuests is re-raised because it is
 * computed from the store. On confirm it compares the edited per-guest items with the cart's
 * items; only if they differ does it send a split request and reload the cart from the response,
 * and then it closes the dialog.
 */
using TelviDor.API.Interfaces;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Models;
using TelviDor.WPF.Services.Notification;
using TelviDor.WPF.State.Accounts;
using TelviDor.WPF.Stores;
using TelviDor.WPF.ViewModelHolders;
using Prism.Commands;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace TelviDor.WPF.ViewModels
{
    public class OrderSplitByGuestsViewModel : ItemDialogViewModelBase<IOrderOperationViewModel>
    {
        private readonly IAccountStore _accountStore;
        private readonly INotificationService _notificationService;
        private readonly IOrderApiService _orderApiService;
        private readonly IOrderApiV2Service _orderApiV2Service;
        private readonly IDialogNavigationService _dialogNavigationService;
        private SplitOrderByGuestStore _splitOrderByGuestStore = new SplitOrderByGuestStore();
        private GroupingCartOrderItemContainer _selectedGuest;

        public IEnumerable<CartOrderItemContainer> FirstGuestItems => _splitOrderByGuestStore.FirstGuestItems;
        public IEnumerable<CartOrderItemContainer> OthersGuestItems => _splitOrderByGuestStore.SelectedGuestItems;
        public IEnumerable<GroupingCartOrderItemContainer> Guests => _splitOrderByGuestStore.Guests;

        public GroupingCartOrderItemContainer SelectedGuest
        {
            get { return _selectedGuest; }

            set
            {
                // The callback tells the store which guest is now selected and re-raises
                // OthersGuestItems, because that getter reads the store's selected-guest items and
                // has no field of its own to notify.
                SetProperty(ref _selectedGuest, value, () =>
                {
                    _splitOrderByGuestStore.NewGuestSelected(value);
                    OnPropertyChanged(nameof(OthersGuestItems));
                });
            }
        }

        public GroupingCartOrderItemContainer FirstGuest => _splitOrderByGuestStore.FirstGuest;

        public ICommand OnGuestItemDoubleClicked { get; set; }
        public ICommand MoveOneQuantityItemsCommand { get; set; }
        public ICommand MoveSomeQuantityItemsCommand { get; set; }
        public ICommand SeparateQuantityItemsCommand { get; set; }
        public ICommand AddGuestCommand { get; set; }
        public ICommand RemoveGuestCommand { get; set; }

        /// <summary>
        /// Identities of every guest, the first guest included, who holds at least one item; a
        /// first guest with items plus two other guests, one of them empty, yields two identities.
        /// </summary>
        public IEnumerable<int> GuestsIdentities =>
            Guests.Concat(new[] { FirstGuest }).Where(t => t.Count > 0).Select(t => t.GuestIdentity);

        /// <summary>
        /// Splitting is allowed only after OnDialogOpen has set the order view model, with no
        /// prepayment, a cart that is not unioned, at least two guests holding items, and the
        /// account permission.
        /// </summary>
        public bool CanSplitOrderBetweenGuests =>
            OrderOperationViewModel != null
            && OrderOperationViewModel.Cart.PrePaymentTotal == 0
            && !OrderOperationViewModel.Cart.IsUnioned
            && GuestsIdentities.Count() > 1
            && _accountStore.CurrentAccount.HasPermission("Order.CanSplitOrderBetweenGuests");

        public IOrderOperationViewModel OrderOperationViewModel { get; set; }
        public int OrderId { get; set; }

        public int AlertMessageGridRow
        {
            get
            {
                // With the default width of 600 the alert goes to row 1; a width of 1100 or more
                // puts it in row 0.
                if (Width < 1100)
                    return 1;

                return 0;
            }
        }
        public double Width { get; set; } = 600;

        public double Height { get; set; } = 600;

        public OrderSplitByGuestsViewModel(
            HeigthWidthStore heigthWidthStore,
            ModalNavigationStore storeBase,
            IAccountStore accountStore,
            INotificationService notificationService,
            IOrderApiService orderApiService,
            IOrderApiV2Service orderApiV2Service,
            IDialogNavigationService dialogNavigationService) : base(storeBase)
        {
            MoveOneQuantityItemsCommand = new DelegateCommand<IList>(MoveOneQuantityItems);
            SeparateQuantityItemsCommand = new DelegateCommand<IList>(SeparateQuantityItems);
            OnGuestItemDoubleClicked = new DelegateCommand<CartOrderItemContainer>(RemoveItemFromGuest);
            AddGuestCommand = new DelegateCommand(AddGuest);
            RemoveGuestCommand = new DelegateCommand(RemoveGuest);

            _accountStore = accountStore;
            _notificationService = notificationService;
            _orderApiService = orderApiService;
            _orderApiV2Service = orderApiV2Service;
            _dialogNavigationService = dialogNavigationService;

            // The dialog is 100 narrower than the host, so an actual width of 1300 gives 1200 and
            // places the alert in row 0.
            Width = heigthWidthStore.ActualWidth - 100;
            Height = heigthWidthStore.LayoutContentHeigth;
        }

        private void RemoveGuest()
        {
            _splitOrderByGuestStore.RemoveGuest();

            // When no guest is selected yet, the first remaining guest becomes the target for
            // moved items.
            if (SelectedGuest == null)
            {
                SelectedGuest = Guests.FirstOrDefault();
            }

            OnPropertyChanged(nameof(CanSplitOrderBetweenGuests));
        }

        private void AddGuest()
        {
            _splitOrderByGuestStore.AddNewGuest();

            if (SelectedGuest == null)
            {
                SelectedGuest = Guests.FirstOrDefault();
            }

            OnPropertyChanged(nameof(CanSplitOrderBetweenGuests));
        }

        private void RemoveItemFromGuest(CartOrderItemContainer cartOrderItemContainer)
        {
            // A null item is ignored, but the split availability is still re-raised.
            if (cartOrderItemContainer != null)
                _splitOrderByGuestStore.RemoveItemFromGuest(cartOrderItemContainer);

            OnPropertyChanged(nameof(CanSplitOrderBetweenGuests));
        }

        private void SeparateQuantityItems(IList list)
        {
            if (list == null || list.Count == 0)
                return;

            var items = list.Cast<CartOrderItemContainer>();

            _splitOrderByGuestStore.SeparateItemsQuantity(items);
            OnPropertyChanged(nameof(CanSplitOrderBetweenGuests));
        }

        private void MoveOneQuantityItems(IList list)
        {
            // Moving needs a selected guest, since the store moves items into the selected guest's
            // collection.
            if (list == null || list.Count == 0 || SelectedGuest == null)
                return;

            var items = list.Cast<CartOrderItemContainer>();

            _splitOrderByGuestStore.MoveItemsOneQuantityToSelectedGuestCollection(items);
            OnPropertyChanged(nameof(CanSplitOrderBetweenGuests));
        }

        public override void OnDialogOpen(IOrderOperationViewModel orderOperationViewModel)
        {
            // The view model must be set before the store is filled, and the store must be filled
            // before a guest is selected, because Guests reads from the store and selecting a
            // guest calls NewGuestSelected on it.
            OrderOperationViewModel = orderOperationViewModel;

            _splitOrderByGuestStore.Initialize(orderOperationViewModel.Cart);

            SelectedGuest = Guests.FirstOrDefault();
            OrderId = orderOperationViewModel.Cart.OrderId;

            OnPropertyChanged(nameof(FirstGuest));
            OnPropertyChanged(nameof(CanSplitOrderBetweenGuests));
        }

        public async override Task ExecuteConfirmCommand()
        {
            // When nothing was edited, no request is sent and the dialog still closes with the
            // unchanged order view model.
            if (AreGuestsItemsChanged())
            {
                // All guest identities are passed, the first guest included; GetPreapredModel then
                // drops guests that hold no items.
                var response = await _orderApiV2Service.SplitGuestItems(GetPreapredModel(Guests.Concat(new[] { FirstGuest }).Select(t => t.GuestIdentity)));

                if (!response.IsSuccess)
                {
                    // On failure the dialog stays open and the error code is shown as a message
                    // for 5.
                    _notificationService.ShowNotificationWhenError(ErrorContainer.GetErrorMessage(response.ErrorCode), 5);
                    return;
                }

                if (response.Value.OrderItems.Any())
                {
                    // The next group number is one above the highest one returned; groups 1 to 3
                    // give 4. With no items returned, the current number is kept.
                    OrderOperationViewModel.CurrentGroupNumber = response.Value.OrderItems.Max(f => f.GroupNumber) + 1;
                }


                OrderOperationViewModel.Cart
                    .InitializeWithOrder(response.Value)
                    .SetGroupNumber(OrderOperationViewModel.CurrentGroupNumber);

            }

            CloseDialogOnSuccess(OrderOperationViewModel);
        }

        private SplitGuestItemRequest GetPreapredModel(IEnumerable<int> guests)
        {
            var splitGuestItemRequest = new SplitGuestItemRequest();
            splitGuestItemRequest.OrderId = OrderId;

            // Only guests with items whose identity is in the given list are mapped, one DTO per
            // guest.
            splitGuestItemRequest.GuestItemSplittedDtos = Guests.Concat(new[] { FirstGuest }).Where(t => t.Count > 0).Where(t => guests.Any(g => g == t.GuestIdentity)).Select(t => MapToMoveGuestItemDto(t));

            return splitGuestItemRequest;
        }

        /// <summary>
        /// Rank carries the guest identity. The guest's items are grouped by product id and their
        /// counts summed, so two lines of product 7 with counts 1 and 2 become one entry with
        /// quantity 3.
        /// </summary>
        private GuestItemSplittedDto MapToMoveGuestItemDto(GroupingCartOrderItemContainer groupingCartOrderItemContainer) => new GuestItemSplittedDto()
        {
            Rank = groupingCartOrderItemContainer.GuestIdentity,
            GuestItems = groupingCartOrderItemContainer
            .CartOrderItems
            .GroupBy(t => t.Product.Id)
            .Select(t => new GuestItemByProductDto()
            {
                ProductId = t.Key,
                Quantity = t.Sum(q => q.Count)
            })
        };

        private bool AreGuestsItemsChanged()
        {
            // Each cart line becomes a (guest, product, count) triple, read from the cart's stored
            // items before any split is applied.
            var guestItemsDb = OrderOperationViewModel.Cart.OrderItemsContainer
            .SelectMany(t => t.CartOrderItems)
            .Select(t => new ItemByGuest(t.GuestIdentity, t.Product.Id, t.Count));

            var guestItemsUi = Guests.Concat(new[] { FirstGuest })
                .SelectMany(t => t.CartOrderItems)
                .Select(t => new ItemByGuest(t.GuestIdentity, t.Product.Id, t.Count));

            // True when some edited triple has no equal triple in the cart. Except relies on
            // ItemByGuest's Equals and GetHashCode, so triples are compared by value, not by
            // reference.
            return guestItemsUi.Except(guestItemsDb).Count() > 0;
        }
    }

    /// <summary>
    /// A value key for Except: two instances are equal when rank, product id and quantity all
    /// match, and the XOR hash keeps equal instances in the same bucket.
    /// </summary>
    class ItemByGuest
    {
        public ItemByGuest(int rank, int productId, decimal quantity)
        {
            Rank = rank;
            ProductId = productId;
            Quantity = quantity;
        }

        public int Rank { get; set; }
        public int ProductId { get; set; }
        public decimal Quantity { get; set; }

        public override int GetHashCode() => Rank.GetHashCode() ^ ProductId.GetHashCode() ^ Quantity.GetHashCode();

        public override bool Equals(object obj)
        {
            var itemByGuest = (ItemByGuest)obj;

            return itemByGuest.ProductId == ProductId
                && itemByGuest.Rank == Rank
                && itemByGuest.Quantity == Quantity;
        }
    }

    public class OrderSplitByGuestsViewModelParam
    {
        public IOrderOperationViewModel OrderOperationViewModel { get; set; }
        public OrderWithRemovedOrderItemDto ResultOrder { get; set; }
    }
}
