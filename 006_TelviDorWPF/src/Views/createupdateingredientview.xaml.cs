/*
 * User control code-behind whose only work is loading the markup from its XAML file.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for CreateUpdateIngredientView.xaml
    /// </summary>
    public partial class CreateUpdateIngredientView : UserControl
    {
        public CreateUpdateIngredientView()
        {
            // Named elements exist only after this call.
            InitializeComponent();
        }
    }
}
