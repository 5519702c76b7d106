/*
 * Collects the carts passed to AddCart in a private observable collection; nothing here reads them
 * back or removes them.
 */
using TelviDor.Domain.Entities;
using TelviDor.WPF.Services;
using TelviDor.WPF.ViewModels;
using System.Collections.ObjectModel;

namespace TelviDor.WPF.Stores
{
    public class PendingOrdersStore
    {
        private ObservableCollection<CartStoreBase> _carts;

        public int MyProperty { get; set; }

        public PendingOrdersStore()
        {
            _carts = new ObservableCollection<CartStoreBase>();
        }
        public void AddCart(CartStoreBase cartStoreBase)
        {
            _carts.Add(cartStoreBase);
        }
    }
}
