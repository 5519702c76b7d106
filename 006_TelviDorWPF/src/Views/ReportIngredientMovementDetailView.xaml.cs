/*
 * WPF user control code-behind; construction loads the XAML markup and nothing else runs in this
 * class.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for ReportIngredientMovementDetailView.xaml
    /// </summary>
    public partial class ReportIngredientMovementDetailView : UserControl
    {
        public ReportIngredientMovementDetailView()
        {
            InitializeComponent();
        }
    }
}
