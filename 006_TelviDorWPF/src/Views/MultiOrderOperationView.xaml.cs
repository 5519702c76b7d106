/*
 * Fits the order-entry screen to narrow displays and touch: after loading it shrinks fonts using
 * shared application resources, scrolls the products list to the top when the category changes,
 * and stops the window bouncing at pan limits.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ModernWpf.Controls;
using Xceed.Wpf.Toolkit.Core.Utilities;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for MultiOrderOperationView.xaml
    /// </summary>
    public partial class MultiOrderOperationView : UserControl
    {
        public MultiOrderOperationView()
        {
            InitializeComponent();
            // Sizing waits for Loaded because ActualWidth stays zero until layout has run.
            Loaded += OrderOperationView_Loaded;
        }

        private void OrderOperationView_Loaded(object sender, RoutedEventArgs e)
        {
            // At 1150 pixels wide or less, buttons use Medium, categories Small and totals Large;
            // wider screens keep the sizes set in markup.
            if (ActualWidth <= 1150.0)
            {
                // Each resource is turned into a string and passed to int.Parse, so it must hold
                // an integer value or Parse throws.
                int mediumSize = int.Parse(Application.Current.Resources["Medium"].ToString());
                int smallSize = int.Parse(Application.Current.Resources["Small"].ToString());
                int largeSize = int.Parse(Application.Current.Resources["Large"].ToString());
                SelectDeliverTypeButton.FontSize = mediumSize;
                TakeAwayTypeButton.FontSize = mediumSize;
                CommentKitchenButton.FontSize = mediumSize;
                CommentChequeButton.FontSize = mediumSize;
                ToKitchenButton.FontSize = mediumSize;
                ToPaymentButton.FontSize = mediumSize;
                CollapseButton.FontSize = mediumSize;
                CategoriesListBox.FontSize = smallSize;
                TotalAmountText.FontSize = largeSize;
                TotalAmountTextblock.FontSize = largeSize;
            }
        }

        private void CategoriesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // If no ScrollViewerEx is found, the null-conditional call skips the scroll.
            ScrollViewerEx scrollViewerEx = VisualTreeHelperEx.FindDescendantByType<ScrollViewerEx>(ProductsListBox);
            ((ScrollViewer)scrollViewerEx)?.ScrollToTop();
        }

        protected override void OnManipulationBoundaryFeedback(ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }
    }
}
