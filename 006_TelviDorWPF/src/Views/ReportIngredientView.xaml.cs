/*
 * Code-behind for the ingredient report view; it only loads the XAML markup and has no handlers.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for ReportIngredientView.xaml
    /// </summary>
    public partial class ReportIngredientView : UserControl
    {
        public ReportIngredientView()
        {
            InitializeComponent();
        }
    }
}
