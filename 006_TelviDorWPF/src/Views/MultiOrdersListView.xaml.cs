/*
 * Builds the multi-order list view and suppresses touch boundary feedback.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for MultiOrdersListView.xaml
    /// </summary>
    public partial class MultiOrdersListView : UserControl
    {
        public MultiOrdersListView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handling the event stops the window from shifting when a scroll reaches its limit.
        /// </summary>
        protected override void OnManipulationBoundaryFeedback(ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }
    }
}
