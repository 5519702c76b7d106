/*
 * Code-behind for a WPF user control that only loads its XAML markup.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views;

public partial class DeliveryAggregatorCourierNotFoundView : UserControl
{
    public DeliveryAggregatorCourierNotFoundView()
    {
        InitializeComponent();
    }
}
