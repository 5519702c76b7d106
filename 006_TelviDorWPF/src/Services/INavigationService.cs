/*
 * Declares navigation that takes no arguments and returns nothing.
 */
namespace TelviDor.WPF.Services
{
    public interface INavigationService
    {
        void Navigate();
    }
}
