/*
 * Code-behind for a WPF user control built entirely from XAML.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views;

public partial class HallLayoutGlobalSettingView : UserControl
{
    public HallLayoutGlobalSettingView()
    {
        InitializeComponent();
    }
}
