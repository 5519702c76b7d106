/*
 * Code-behind for a user control built solely from its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views;

public partial class NoorDetailView : UserControl
{
    public NoorDetailView()
    {
        InitializeComponent();
    }
}
