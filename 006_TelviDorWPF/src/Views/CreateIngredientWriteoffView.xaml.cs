/*
 * Passes autosuggest events from the ingredient search box on to the view model's command methods.
 */
using TelviDor.WPF.ViewModels;
using ModernWpf.Controls;
using System.Windows.Controls;

namespace TelviDor.WPF.Views {
    /// <summary>
    /// Interaction logic for CreateIngredientWriteoffView.xaml
    /// </summary>
    public partial class CreateIngredientWriteoffView : UserControl {
        public CreateIngredientWriteoffView() {
            InitializeComponent();
        }

        /// <summary>
        /// Forwards the chosen-suggestion args; nothing happens if the DataContext is not a
        /// CreateIngredientWriteoffViewModel.
        /// </summary>
        private void AutoSuggestBox_SuggestionChosen(AutoSuggestBox sender, AutoSuggestBoxSuggestionChosenEventArgs args) {
            if (this.DataContext is CreateIngredientWriteoffViewModel viewmodel) {
                viewmodel.ExecuteSuggestionChosenCommand(args);
            }
        }

        /// <summary>
        /// Sends the box's current text rather than the event args, so the view model receives only
        /// the query string.
        /// </summary>
        private void AutoSuggestBox_TextChanged(AutoSuggestBox sender, AutoSuggestBoxTextChangedEventArgs args) {
            if (this.DataContext is CreateIngredientWriteoffViewModel viewmodel) {
                viewmodel.ExecuteTextChangedCommand(sender.Text);
            }
        }
    }
}
