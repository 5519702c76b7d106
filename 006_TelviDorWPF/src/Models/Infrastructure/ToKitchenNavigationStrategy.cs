// TelviDor.WPF/Models/Infrastructure/ToKitchenNavigationStrategy.cs
namespace TelviDor.WPF.Models.Infrastructure
{
    /// <summary>
    /// Two navigation strategy choices for the kitchen flow: back or logout.
    /// </summary>
    public enum ToKitchenNavigationStrategy
    {
        NavigateBack,
        Logout
    }
}
