/*
 * Code-behind for a WPF user control; the only step here is loading the XAML markup when an
 * instance is created.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.Logging;
using Prism.Common;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for CashboxShiftsListView.xaml
    /// </summary>
    public partial class CashboxShiftsListView : UserControl
    {
        public CashboxShiftsListView()
        {
            InitializeComponent();
        }
    }
}
