/*
 * Code-behind for a user control that only loads its XAML.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views;

public partial class ExternalOrderActionsModalView : UserControl
{
    public ExternalOrderActionsModalView()
    {
        InitializeComponent();
    }
}
