/*
 * Code-behind whose only work is loading the view's XAML in the constructor, so any behavior comes
 * from the markup and its bindings.
 */
using TelviDor.WPF.Animations;
    using TelviDor.WPF.Constans;
    using TelviDor.WPF.Enums;
    using TelviDor.WPF.Events;
    using TelviDor.WPF.Helpers;
    using TelviDor.WPF.Messages;
    using TelviDor.WPF.ViewModels;
    using TelviDor.WPF.ViewModels.Payment;
    using TelviDor.WPF.WindowComponent;
    using System.Windows;
    using TelviDor.WPF.Resources.Controls;

namespace TelviDor.WPF.Views;

/// <summary>
/// Interaction logic for UpdateProductForFoodPointView.xaml
/// </summary>
public partial class UpdateProductForFoodPointView
{
    public UpdateProductForFoodPointView()
    {
        // Builds the element tree declared in the XAML.
        InitializeComponent();
    }
    
}
