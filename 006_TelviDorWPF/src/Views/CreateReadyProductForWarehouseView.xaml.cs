/*
 * Hosts a product-search AutoSuggestBox and passes typed text and chosen suggestions from
 * code-behind to the view model in DataContext, which must be a
 * CreateReadyProductForWarehouseViewModel.
 */
using TelviDor.WPF.ViewModels;
using ModernWpf.Controls;
using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for CreateReadyProductForWarehouseView.xaml
    /// </summary>
    public partial class CreateReadyProductForWarehouseView : UserControl
    {
        public CreateReadyProductForWarehouseView()
        {
            InitializeComponent();
        }

        private void ProductBox_TextChanged(AutoSuggestBox sender, AutoSuggestBoxTextChangedEventArgs args)
        {
            // Only keystrokes are passed on; text the control sets itself, such as after a
            // suggestion is picked, is skipped so the view model does not search again.
            if (args.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
                (this.DataContext as CreateReadyProductForWarehouseViewModel).ExecuteTextChangedCommand(sender.Text);
        }

        private void ProductBox_SuggestionChosen(AutoSuggestBox sender, AutoSuggestBoxSuggestionChosenEventArgs args)
        {
            (this.DataContext as CreateReadyProductForWarehouseViewModel).ExecuteSuggestionChosenCommand(args);
        }
    }
}
