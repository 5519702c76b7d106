/*
 * Shrinks the hall list's font in narrow windows and blocks touch boundary feedback.
 */
using ModernWpf.Controls.Primitives;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Логика взаимодействия для TableOrdersListView.xaml
    /// </summary>
    public partial class TableOrdersListView : UserControl
    {
        public TableOrdersListView()
        {
            this.InitializeComponent();
            this.Loaded += TableOrdersListView_Loaded;
        }

        private void TableOrdersListView_Loaded(object sender, RoutedEventArgs e)
        {
            // Checked once on load: at widths up to 1150, the Medium resource, parsed as an
            // integer, sets the font size.
            if (this.ActualWidth <= 1150)
            {
                var medium = int.Parse(Application.Current.Resources["Medium"].ToString());
                this.HallListBox.FontSize = medium;
            }
        }

        protected override void OnManipulationBoundaryFeedback(ManipulationBoundaryFeedbackEventArgs e)
        {
            // Handling the event stops WPF from shifting the window when a touch pan reaches the
            // scroll edge.
            e.Handled = true;
        }
    }
}
