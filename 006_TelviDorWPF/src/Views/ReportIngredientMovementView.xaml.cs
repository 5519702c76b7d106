/*
 * Code-behind for a WPF user control; its constructor does nothing beyond loading the XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for ReportIngredientMovementView.xaml
    /// </summary>
    public partial class ReportIngredientMovementView : UserControl
    {
        public ReportIngredientMovementView()
        {
            InitializeComponent();
        }
    }
}
