/*
 * Code-behind for a user control whose constructor only builds the element tree declared in XAML.
 */
using TelviDor.WPF.Extentions;
using TelviDor.WPF.Resources.CustomCommand;
using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views;

public partial class FoodPointIngredientAndSemiProductMovementsListView : UserControl
{
    public FoodPointIngredientAndSemiProductMovementsListView()
    {
        // Generated method that loads and connects the compiled markup.
        InitializeComponent();
    }
}
