/*
 * Code-behind for a user control whose only work is loading the element tree from XAML.
 */
using TelviDor.WPF.Extentions;
using TelviDor.WPF.Resources.CustomCommand;
using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views;

public partial class ReportProductCoefficientView : UserControl
{
    public ReportProductCoefficientView()
    {
        InitializeComponent();
    }
}
