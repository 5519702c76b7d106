/*
 * Code-behind for a WPF user control; its constructor only instantiates the elements declared in
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;
using TelviDor.WPF.ViewModels;
using TelviDor.WPF.ViewModels.HallLayout;

namespace TelviDor.WPF.Views;


public partial class HallLayoutManageView : UserControl
{
    public HallLayoutManageView()
    {
        InitializeComponent();
    }
}
