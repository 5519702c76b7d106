/*
 * Builds a read-only copy of a cart for the payment screen. The constructor converts the cart's
 * main and take-away groups into ReadOnlyGroupingCartOrderItemContainer objects, copying each item
 * into a ReadOnlyCartOrderItemContainer, and then stops the main groups from changing their active
 * status.
 */
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Models;
using TelviDor.WPF.Properties;
using TelviDor.WPF.Stores;
using System.Collections.ObjectModel;
using System.Linq;

namespace TelviDor.WPF.ViewModels
{
    public class PaymentCartDetailViewModel : ViewModelBase
    {
        public ObservableCollection<ReadOnlyGroupingCartOrderItemContainer> OrderedProducts { get; }
        public ObservableCollection<ReadOnlyGroupingCartOrderItemContainer> TakeAwayOrderedProducts { get; }

        public CartStoreBase Cart { get; set; }

        public PaymentCartDetailViewModel(CartStoreBase cartStoreBase)
        {
            Cart = cartStoreBase;

            // Each group keeps its guest identity and active and new-guest flags. Each item is
            // rebuilt from product, take-away flag, original count and guest identity, then given
            // the current Count and OrderItems.
            OrderedProducts = Cart.MainCartOrderedProducts.Select(t =>
            {
                var readonlyGroupingCartOrderItemContainer = new ReadOnlyGroupingCartOrderItemContainer(t.GuestIdentity, t.IsActive, t.IsNewGuest, t.CartOrderItems.Select(z =>
             {
                 var obs = new ReadOnlyCartOrderItemContainer(z.Product, z.IsTakeAway, z.OriginalCount, z.GuestIdentity)
                 {
                     Count = z.Count,
                     OrderItems = z.OrderItems
                 };


                 return obs;
             }));

                return readonlyGroupingCartOrderItemContainer;
            }
            ).ToObservableCollection();

            // Take-away groups are converted the same way as the main groups.
            TakeAwayOrderedProducts = Cart.TakeAwayOrderedProducts.Select(t =>
            {
                var readonlyGroupingCartOrderItemContainer = new ReadOnlyGroupingCartOrderItemContainer(t.GuestIdentity, t.IsActive, t.IsNewGuest, t.CartOrderItems.Select(z =>
                {
                    var obs = new ReadOnlyCartOrderItemContainer(z.Product, z.IsTakeAway, z.OriginalCount, z.GuestIdentity)
                    {
                        Count = z.Count,
                        OrderItems = z.OrderItems
                    };


                    return obs;
                }));

                return readonlyGroupingCartOrderItemContainer;
            }
            ).ToObservableCollection();

            // Only the main groups have status changes switched off; the take-away groups are left
            // as they were built.
            foreach (var orderedProduct in OrderedProducts)
            {
                orderedProduct.CanChangeActiveStatus = false;
            }
        }

        public static PaymentCartDetailViewModel CreateViewModel(CartStoreBase cartStoreBase) => new PaymentCartDetailViewModel(cartStoreBase);

        /// <summary>
        /// Displaying this view model as text shows the localized Order resource string.
        /// </summary>
        public override string ToString() => Resources.Order;
    }

}
