/*
 * Builds the food point movements list from its markup; all content and bindings are declared
 * there.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for FoodPointMovementsListView.xaml
    /// </summary>
    public partial class FoodPointMovementsListView : UserControl
    {
        public FoodPointMovementsListView()
        {
            InitializeComponent();
        }
    }
}
