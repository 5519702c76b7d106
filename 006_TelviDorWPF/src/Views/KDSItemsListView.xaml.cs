/*
 * Code-behind that sends the Items list back to its top whenever the toggle button changes state
 * in either direction. It also stops touch panning past a scroll edge from producing boundary
 * feedback.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Xceed.Wpf.Toolkit.Core.Utilities;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for KDSItemsListView.xaml
    /// </summary>
    public partial class KDSItemsListView
    {
        public KDSItemsListView()
        {
            InitializeComponent();
        }

        private void SimpleToggleButton_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Walks the visual tree of Items to find its ScrollViewer; if none is found, the
            // null-conditional call does nothing.
            var scrollViewer = VisualTreeHelperEx.FindDescendantByType<ScrollViewer>(Items);
            scrollViewer?.ScrollToTop();
        }

        private void SimpleToggleButton_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            var scrollViewer = VisualTreeHelperEx.FindDescendantByType<ScrollViewer>(Items);
            scrollViewer?.ScrollToTop();
        }

        protected override void OnManipulationBoundaryFeedback(ManipulationBoundaryFeedbackEventArgs e)
        {
            //Disable scrollviewer overflow animation
            e.Handled = true;
        }
    }
}
