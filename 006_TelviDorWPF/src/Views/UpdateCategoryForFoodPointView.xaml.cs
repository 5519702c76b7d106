/*
 * Builds the food point category update view from its markup, adding no logic beyond component
 * initialization.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for UpdateCategoryForFoodPointView.xaml
    /// </summary>
    public partial class UpdateCategoryForFoodPointView : UserControl
    {
        public UpdateCategoryForFoodPointView()
        {
            InitializeComponent();
        }
    }
}
