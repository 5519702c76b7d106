/*
 * Passes this control's AutoSuggestBox events to the view model in DataContext, keeping search and
 * selection state out of the view.
 */
using TelviDor.WPF.ViewModels;
using ModernWpf.Controls;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// CreateUpdateMarketPlaceModifierGroupView.xaml 的交互逻辑
    /// </summary>
    public partial class CreateUpdateMarketPlaceModifierGroupView : UserControl
    {
        public CreateUpdateMarketPlaceModifierGroupView()
        {
            InitializeComponent();
        }

        private void AutoSuggestBox_TextChanged(
            AutoSuggestBox sender,
            AutoSuggestBoxTextChangedEventArgs args)
        {
            // Only text the user typed is sent on, so text changed in code or by picking a
            // suggestion does not search again.
            if (args.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
            {
                // If DataContext is null or of another type, nothing happens.
                if (DataContext is CreateUpdateMarketPlaceModifierGroupViewModel vm)
                {
                    vm.ExecuteTextChangedCommand(sender.Text);
                }
            }
        }

        private void AutoSuggestBox_SuggestionChosen(
            AutoSuggestBox sender,
            AutoSuggestBoxSuggestionChosenEventArgs args)
        {
            if (DataContext is CreateUpdateMarketPlaceModifierGroupViewModel vm)
            {
                // The event args are handed over whole, leaving the view model to read the chosen
                // item.
                vm.ExecuteSuggestionChosenCommand(args);
            }
        }
    }
}
