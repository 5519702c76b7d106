/*
 * Code-behind for a user control; its constructor only creates what the XAML describes.
 */
using TelviDor.WPF.Extentions;
using TelviDor.WPF.Resources.CustomCommand;
using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views;

public partial class SemiProductsCreationListView : UserControl
{
    public SemiProductsCreationListView()
    {
        InitializeComponent();
    }
}
