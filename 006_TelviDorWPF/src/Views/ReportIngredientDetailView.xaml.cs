/*
 * Code-behind for the ingredient detail report view; it only loads the XAML markup and handles no
 * events.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for ReportIngredientDetailView.xaml
    /// </summary>
    public partial class ReportIngredientDetailView : UserControl
    {
        public ReportIngredientDetailView()
        {
            InitializeComponent();
        }
    }
}
