/*
 * Loads the table-swap markup, reduces the hall list's font once the control is laid out narrow,
 * and stops window bounce at touch panning limits.
 */
using TelviDor.WPF.Core;
using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for SwapTableView.xaml
    /// </summary>
    public partial class SwapTableView : UserControl
    {
        public SwapTableView()
        {
            InitializeComponent();
            // The width is read on Loaded because ActualWidth is still zero before layout.
            Loaded += TableOrdersListView_Loaded;
        }

        private void TableOrdersListView_Loaded(object sender,RoutedEventArgs e)
        {
            // At 1150 or less, the app's Medium resource, which must parse as an int, sets
            // HallListBox's font size.
            if (ActualWidth <= 1150)
            {
                int val = int.Parse(Application.Current.Resources["Medium"].ToString());

                HallListBox.FontSize = val;
            }
        }

        protected override void OnManipulationBoundaryFeedback(System.Windows.Input.ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marking the feedback handled stops WPF from moving the whole window when touch
            // panning reaches a list's end.
            e.Handled = true;
        }
    }
}
