/*
 * Relays this control's AutoSuggestBox events to the view model found in DataContext, which does
 * the searching and keeps the choice.
 */
using TelviDor.WPF.ViewModels;
using ModernWpf.Controls;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// CreateUpdateMarketPlaceModifierView.xaml 的交互逻辑
    /// </summary>
    public partial class CreateUpdateMarketPlaceModifierView : UserControl
    {
        public CreateUpdateMarketPlaceModifierView()
        {
            InitializeComponent();
        }

        private void AutoSuggestBox_TextChanged(
            AutoSuggestBox sender,
            AutoSuggestBoxTextChangedEventArgs args)
        {
            // Text set by code or by choosing a suggestion is skipped, so only typing triggers a
            // new search.
            if (args.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
            {
                // With no DataContext or one of another type, the event has no effect.
                if (DataContext is CreateUpdateMarketPlaceModifierViewModel vm)
                {
                    vm.ExecuteTextChangedCommand(sender.Text);
                }
            }
        }

        private void AutoSuggestBox_SuggestionChosen(
            AutoSuggestBox sender,
            AutoSuggestBoxSuggestionChosenEventArgs args)
        {
            if (DataContext is CreateUpdateMarketPlaceModifierViewModel vm)
            {
                // The whole event args go to the view model, which extracts the selected item.
                vm.ExecuteSuggestionChosenCommand(args);
            }
        }
    }
}
