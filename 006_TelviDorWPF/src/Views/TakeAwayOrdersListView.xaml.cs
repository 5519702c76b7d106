/*
 * Code-behind for a list view whose one addition swallows touch manipulation boundary feedback, so
 * panning past the end of a list does not shift the host window.
 */
using ModernWpf.Controls.Primitives;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Логика взаимодействия для TakeAwayOrdersListView.xaml
    /// </summary>
    public partial class TakeAwayOrdersListView : UserControl
    {
        public TakeAwayOrdersListView()
        {
            this.InitializeComponent();
        }

        protected override void OnManipulationBoundaryFeedback(ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }
    }
}
