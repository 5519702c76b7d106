/*
 * Code-behind for the warehouse incomes list view; it only loads the XAML markup and handles no
 * events.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for WarehouseIncomesListView.xaml
    /// </summary>
    public partial class WarehouseIncomesListView : UserControl
    {
        public WarehouseIncomesListView()
        {
            InitializeComponent();
        }
    }
}
