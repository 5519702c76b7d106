/*
 * Declares a navigation store that adds no members to NavigationStoreBase.
 */
namespace TelviDor.WPF.Stores
{
    public class TakeAwayAndDeliveryNavigationStore : NavigationStoreBase
    {
        public TakeAwayAndDeliveryNavigationStore() : base() { }
    }
}
