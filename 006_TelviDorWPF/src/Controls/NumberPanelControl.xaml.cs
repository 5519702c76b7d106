using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Controls;

/// <summary>
///     Логика взаимодействия для NumberPanelControl.xaml
/// </summary>
public partial class NumberPanelControl : UserControl
{
    /// <summary>
    /// Code-behind holds no logic; the pad is defined in XAML.
    /// </summary>
    public NumberPanelControl()
    {
        InitializeComponent();
    }
}
