/*
 * Adds nothing to NavigationStoreBase; all of its behaviour is inherited.
 */
namespace TelviDor.WPF.Stores
{
    public class CalcNavigationStore : NavigationStoreBase
    {
        public CalcNavigationStore()
        {
        }
    }
}
