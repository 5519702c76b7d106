/*
 * Logout navigation action plus a check whether the login view model is current.
 */
namespace TelviDor.WPF.Services
{
    public interface ILogoutNavigationService
    {
        void Navigate();
        bool IsCurrentViewModelLoginViewModel { get; }
    }
}
