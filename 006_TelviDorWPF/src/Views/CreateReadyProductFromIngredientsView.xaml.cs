using TelviDor.WPF.ViewModels;
using ModernWpf.Controls;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for CreateReadyProductFromIngredientsView.xaml
    /// </summary>
    public partial class CreateReadyProductFromIngredientsView : UserControl
    {
        public CreateReadyProductFromIngredientsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Requires DataContext to be a CreateReadyProductFromIngredientsViewModel; otherwise the
        /// cast gives null and the call throws.
        /// </summary>
        private void AutoSuggestBox_SuggestionChosen(AutoSuggestBox sender, AutoSuggestBoxSuggestionChosenEventArgs args)
        {
            (DataContext as CreateReadyProductFromIngredientsViewModel).ExecuteSuggestionChosenCommand(args);
        }
        /// <summary>
        /// Passes the box's whole current text, so the view model gets the full query on each
        /// keystroke. The same view model type is required here.
        /// </summary>
        private void AutoSuggestBox_TextChanged(AutoSuggestBox sender, AutoSuggestBoxTextChangedEventArgs args)
        {
            // Only get results when it was a user typing, 
            // otherwise assume the value got filled in by TextMemberPath 
            // or the handler for SuggestionChosen.
            if (args.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
            {
                (DataContext as CreateReadyProductFromIngredientsViewModel).ExecuteTextChangedCommand(sender.Text);
            }
        }

    }
}
