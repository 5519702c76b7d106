using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Controls;

/// <summary>
///     Логика взаимодействия для CartToReturnControl.xaml
/// </summary>
public partial class CartToReturnControl : UserControl
{
    /// <summary>
    /// Code-behind holds no logic; all behavior comes from the XAML.
    /// </summary>
    public CartToReturnControl()
    {
        InitializeComponent();
    }
}
