/*
 * Code-behind for the warehouse income detail view; it only loads the XAML markup and handles no
 * events.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for WarehouseIncomeDetailView.xaml
    /// </summary>
    public partial class WarehouseIncomeDetailView : UserControl
    {
        public WarehouseIncomeDetailView()
        {
            InitializeComponent();
        }
    }
}
