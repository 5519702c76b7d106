/*
 * Code-behind for a user control that only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

using TelviDor.WPF.Extentions;
using TelviDor.WPF.Resources.CustomCommand;


namespace TelviDor.WPF.Views;

public partial class SplitTicketView : UserControl
{
    public SplitTicketView()
    {
        InitializeComponent();
    }
}
