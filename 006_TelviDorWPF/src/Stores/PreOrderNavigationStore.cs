/*
 * A distinct navigation store type that adds nothing to NavigationStoreBase.
 */
namespace TelviDor.WPF.Stores
{
    public class PreOrderNavigationStore : NavigationStoreBase
    {
    }
}
