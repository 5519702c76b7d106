/*
 * Forwards this control's AutoSuggestBox events to the view model held in DataContext, which owns
 * the search and the chosen value.
 */
using TelviDor.WPF.ViewModels;
using ModernWpf.Controls;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// CreateUpdateMarkertPlaceProductView.xaml 的交互逻辑
    /// </summary>
    public partial class CreateUpdateMarkertPlaceProductView : UserControl
    {
        public CreateUpdateMarkertPlaceProductView()
        {
            InitializeComponent();
        }

        private void AutoSuggestBox_TextChanged(
           AutoSuggestBox sender,
           AutoSuggestBoxTextChangedEventArgs args)
        {
            // Only keystrokes are forwarded, so text set in code or by picking a suggestion does
            // not start another search.
            if (args.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
            {
                // Any other DataContext, null included, leaves the event ignored.
                if (DataContext is CreateUpdateMarkertPlaceProductViewModel vm)
                {
                    vm.ExecuteTextChangedCommand(sender.Text);
                }
            }
        }

        private void AutoSuggestBox_SuggestionChosen(
            AutoSuggestBox sender,
            AutoSuggestBoxSuggestionChosenEventArgs args)
        {
            if (DataContext is CreateUpdateMarkertPlaceProductViewModel vm)
            {
                // The raw event args are passed on, so the view model reads the picked item
                // itself.
                vm.ExecuteSuggestionChosenCommand(args);
            }
        }
    }
}
