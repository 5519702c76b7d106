/*
 * Adapts the delivery order screen to narrow windows and smooths touch use: at load it shrinks
 * button, category and total fonts when the view is 1150 pixels wide or less, resets the product
 * list scroll when the category changes, and stops the window bounce at touch scroll limits.
 */
using TelviDor.Domain.Models;
using TelviDor.WPF.ViewModels;
using TelviDor.WPF.ViewModels.OperationViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Xceed.Wpf.Toolkit.Core.Utilities;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Логика взаимодействия для DeliverOrderOperationView.xaml
    /// </summary>
    public partial class DeliverOrderOperationView 
    {
        public DeliverOrderOperationView()
        {
            InitializeComponent();

            Loaded += OrderOperationView_Loaded;
        }

        private void OrderOperationView_Loaded(object sender, RoutedEventArgs e)
        {
            // Checked once at load only, so a later resize neither restores nor reapplies sizes; a
            // width of exactly 1150 still counts as narrow.
            if (ActualWidth <= 1150)
            {
                // Each resource key must exist and hold an integer string, or the parse throws.
                int medium = int.Parse(Application.Current.Resources["Medium"].ToString()!);
                int small = int.Parse(Application.Current.Resources["Small"].ToString()!);
                int large = int.Parse(Application.Current.Resources["Large"].ToString()!);

                CommentKitchenButton.FontSize = medium;
                CommentChequeButton.FontSize = medium;
                ToKitchenButton.FontSize = medium;
                ToPaymentButton.FontSize = medium;
                CollapseButton.FontSize = medium;

                CategoriesListBox.FontSize = small;

                TotalAmountText.FontSize = large;
                TotalAmountTextblock.FontSize = large;
            }

        }

        private void CategoriesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var scroll = VisualTreeHelperEx.FindDescendantByType<ModernWpf.Controls.ScrollViewerEx>(ProductsListBox);
            scroll?.ScrollToTop();
        }

        protected override void OnManipulationBoundaryFeedback(ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }
    }
}
