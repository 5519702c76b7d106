/*
 * Builds the food point ready-product warehouses list from its markup, with no code-behind logic
 * beyond initializing the declared components.
 */
using TelviDor.WPF.ViewModels;
using ModernWpf.Controls;
using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for FoodPointReadyProductWarehousesListView.xaml
    /// </summary>
    public partial class FoodPointReadyProductWarehousesListView : UserControl
    {
        public FoodPointReadyProductWarehousesListView()
        {
            InitializeComponent();
        }
    }
}
