/*
 * User control code-behind that adds no logic or event handlers; its constructor only loads the
 * XAML layout.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for FoodPointIngredientWarehousesListView.xaml
    /// </summary>
    public partial class FoodPointIngredientWarehousesListView : UserControl
    {
        public FoodPointIngredientWarehousesListView()
        {
            // Builds the elements declared in XAML.
            InitializeComponent();
        }
    }
}
