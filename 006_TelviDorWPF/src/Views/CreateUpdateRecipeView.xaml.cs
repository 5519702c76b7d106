/*
 * Relays two suggestion boxes to the CreateUpdateRecipeViewModel in DataContext: one main box and
 * one recipe-product box, each with its own text-changed and suggestion-chosen method on the view
 * model. Each handler checks the DataContext type first and does nothing when it is another type
 * or null.
 */
using TelviDor.Shared.Utility;
using TelviDor.WPF.ViewModels;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for CreateUpdateRecipeView.xaml
    /// </summary>
    public partial class CreateUpdateRecipeView : UserControl
    {
        public CreateUpdateRecipeView()
        {
            InitializeComponent();
        }

        private void AutoSuggestBox_SuggestionChosen(ModernWpf.Controls.AutoSuggestBox sender, ModernWpf.Controls.AutoSuggestBoxSuggestionChosenEventArgs args)
        {
            if (DataContext is CreateUpdateRecipeViewModel viewModel)
                viewModel.ExecuteSuggestionChosenCommand(args);                
        }

        private void AutoSuggestBox_TextChanged(ModernWpf.Controls.AutoSuggestBox sender, ModernWpf.Controls.AutoSuggestBoxTextChangedEventArgs args)
        {
            // Only UserInput changes reach the view model. Text the box fills in when a suggestion
            // is picked, or text set by code, is ignored, so a choice does not start over as typed
            // text.
            if (args.Reason == ModernWpf.Controls.AutoSuggestionBoxTextChangeReason.UserInput)
            {
                if (DataContext is CreateUpdateRecipeViewModel viewModel)
                    viewModel.ExecuteTextChangedCommand(sender.Text);
            }
        }

        private void RecipeProduct_TextChanged(ModernWpf.Controls.AutoSuggestBox sender, ModernWpf.Controls.AutoSuggestBoxTextChangedEventArgs args)
        {
            // Same filter as the main box, but routed to the ForRecipe method so the two boxes
            // never share one text path.
            if (args.Reason == ModernWpf.Controls.AutoSuggestionBoxTextChangeReason.UserInput)
            {
                if (DataContext is CreateUpdateRecipeViewModel viewModel)
                    viewModel.ExecuteTextChangedForRecipeCommand(sender.Text);
            }
        }

        /// <summary>
        /// The chosen suggestion's args go to the recipe-specific method, separate from the main
        /// box's choice.
        /// </summary>
        private void RecipeProduct_SuggestionChosen(ModernWpf.Controls.AutoSuggestBox sender, ModernWpf.Controls.AutoSuggestBoxSuggestionChosenEventArgs args)
        {
            if (DataContext is CreateUpdateRecipeViewModel viewModel)
                viewModel.ExecuteSuggestionChosenForRecipeCommand(args);
        }
    }
}
