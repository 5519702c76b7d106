/*
 * Adjusts a take-away order screen for narrow windows and manages its scrolling. On load at widths
 * up to 1150, the action buttons use the Medium size, the category list uses Small and the
 * total-amount texts use Large. Choosing a category scrolls the product list to the top, and touch
 * boundary feedback is swallowed.
 */
using ModernWpf.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Xceed.Wpf.Toolkit.Core.Utilities;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Логика взаимодействия для TakeAwayOrderOperationView.xaml
    /// </summary>
    public partial class TakeAwayOrderOperationView : UserControl
    {
        public TakeAwayOrderOperationView()
        {
            this.InitializeComponent();
            this.Loaded += OrderOperationView_Loaded;
        }

        private void OrderOperationView_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs only once at load, so resizing the window afterwards leaves the fonts as they
            // were set.
            if (this.ActualWidth <= 1150)
            {
                // Each resource value is turned into text and parsed as an integer, so it must be
                // whole-number text.
                var medium = int.Parse(Application.Current.Resources["Medium"].ToString());
                var small = int.Parse(Application.Current.Resources["Small"].ToString());
                var large = int.Parse(Application.Current.Resources["Large"].ToString());

                this.CommentKitchenButton.FontSize = medium;
                this.CommentChequeButton.FontSize = medium;
                this.ToKitchenButton.FontSize = medium;
                this.ToPaymentButton.FontSize = medium;
                this.CollapseButton.FontSize = medium;

                this.CategoriesListBox.FontSize = small;

                this.TotalAmountText.FontSize = large;
                this.TotalAmountTextblock.FontSize = large;
            }


        }

        private void CategoriesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Finds the product list's ModernWpf scroll viewer in its visual tree; nothing happens
            // if none exists.
            var scrollViewer = VisualTreeHelperEx.FindDescendantByType<ScrollViewerEx>(this.ProductsListBox);
            scrollViewer?.ScrollToTop();
        }

        protected override void OnManipulationBoundaryFeedback(ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }
    }
}
