/*
 * Code-behind for a user control that only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views;

public partial class OrderSmsLogDialogView : UserControl
{
    public OrderSmsLogDialogView()
    {
        InitializeComponent();
    }
}
