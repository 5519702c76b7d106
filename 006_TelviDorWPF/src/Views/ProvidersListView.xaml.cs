/*
 * Code-behind for a user control that holds no state and only loads its XAML.
 */
using TelviDor.WPF.Extentions;
using TelviDor.WPF.Resources.CustomCommand;
using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views;

public partial class ProvidersListView : UserControl
{
    public ProvidersListView()
    {
        InitializeComponent();
    }
}
