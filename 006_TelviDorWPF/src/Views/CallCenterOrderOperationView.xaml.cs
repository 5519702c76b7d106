/*
 * Scrolls the products list back to the top on each category change and suppresses feedback at
 * touch-pan boundaries.
 */
namespace TelviDor.WPF.Views;

public partial class CallCenterOrderOperationView
{
    public CallCenterOrderOperationView()
    {
        InitializeComponent();
    }

    private void CategoriesListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        (Xceed.Wpf.Toolkit.Core.Utilities.VisualTreeHelperEx.FindDescendantByType<ModernWpf.Controls.ScrollViewerEx>(ProductsListBox) as System.Windows.Controls.ScrollViewer)?.ScrollToTop();
    }

    protected override void OnManipulationBoundaryFeedback(System.Windows.Input.ManipulationBoundaryFeedbackEventArgs e)
    {
        // Marking the event handled stops the window from bouncing when a touch pan reaches the
        // scroll limit.
        e.Handled = true;
    }
}
