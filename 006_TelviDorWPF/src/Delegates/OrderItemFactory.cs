// Apps/TelviDor.WPF/Delegates/OrderItemFactory.cs
using TelviDor.WPF.Models.ViewModels;

namespace TelviDor.WPF.Delegates
{
    /// <summary>
    /// Factory delegate for creating OrderItemViewModel instances.
    /// </summary>
    public delegate OrderItemViewModel OrderItemFactory(
        ProductViewModel product,
        int quantity,
        bool isActive,
        string label);
}
