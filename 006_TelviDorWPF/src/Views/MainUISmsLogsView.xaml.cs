/*
 * Code-behind for a WPF user control that only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views;

public partial class MainUISmsLogsView : UserControl
{
    public MainUISmsLogsView()
    {
        InitializeComponent();
    }
}
