/*
 * Builds the ready-products warehouse view from its markup, with no code-behind logic beyond
 * component initialization.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for ReadyProductsWarehouseView.xaml
    /// </summary>
    public partial class ReadyProductsWarehouseView : UserControl
    {
        public ReadyProductsWarehouseView()
        {
            InitializeComponent();
        }
    }
}
