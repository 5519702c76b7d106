/*
 * Passes the events of the product and recipe suggestion boxes to the
 * AttachProductToRecipeViewModel in DataContext. Text a user types goes to a separate text-changed
 * method for each box, and a picked suggestion's event args go to that box's chosen method. Each
 * box has its own pair of view model methods, so product and recipe input stay apart.
 */
using TelviDor.Shared.Utility;
using TelviDor.WPF.ViewModels;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for AttachProductToRecipeView.xaml
    /// </summary>
    public partial class AttachProductToRecipeView : UserControl
    {
        public AttachProductToRecipeView()
        {
            InitializeComponent();           
        }

        private void ProductBox_TextChanged(ModernWpf.Controls.AutoSuggestBox sender, ModernWpf.Controls.AutoSuggestBoxTextChangedEventArgs args)
        {
            // Only typing is forwarded. Text the box sets when a suggestion is chosen, or text set
            // by code, is skipped, so picking an item does not send its text back as new input.
            if (args.Reason == ModernWpf.Controls.AutoSuggestionBoxTextChangeReason.UserInput)
            {
                (DataContext as AttachProductToRecipeViewModel).ExecuteTextChangedCommand(sender.Text);
            }
        }

        /// <summary>
        /// The whole event args are passed on, not only the text, so the view model gets the chosen
        /// suggestion item.
        /// </summary>
        private void ProductBox_SuggestionChosen(ModernWpf.Controls.AutoSuggestBox sender, ModernWpf.Controls.AutoSuggestBoxSuggestionChosenEventArgs args)
        {
            (DataContext as AttachProductToRecipeViewModel).ExecuteSuggestionChosenCommand(args);
        }

        private void RecipeBox_TextChanged(ModernWpf.Controls.AutoSuggestBox sender, ModernWpf.Controls.AutoSuggestBoxTextChangedEventArgs args)
        {
            if (args.Reason == ModernWpf.Controls.AutoSuggestionBoxTextChangeReason.UserInput)
            {
                (DataContext as AttachProductToRecipeViewModel).ExecuteRecipeTextChangedCommand(sender.Text);
            }
        }

        private void RecipeBox_SuggestionChosen(ModernWpf.Controls.AutoSuggestBox sender, ModernWpf.Controls.AutoSuggestBoxSuggestionChosenEventArgs args)
        {
            (DataContext as AttachProductToRecipeViewModel).ExecuteRecipeSuggestionChosenCommand(args);
        }
    }
}
