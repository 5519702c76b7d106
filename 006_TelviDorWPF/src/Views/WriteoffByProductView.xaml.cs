/*
 * Forwards the AutoSuggestBox's text edits and chosen suggestions to the view model's methods;
 * each handler does nothing when the DataContext is not a WriteoffByProductViewModel.
 */
using ModernWpf.Controls;
using TelviDor.WPF.ViewModels;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for WriteoffByProductView.xaml
    /// </summary>
    public partial class WriteoffByProductView
    {
        public WriteoffByProductView()
        {
            InitializeComponent();
        }

        private void AutoSuggestBox_SuggestionChosen(AutoSuggestBox sender, AutoSuggestBoxSuggestionChosenEventArgs args)
        {
            var model = DataContext as WriteoffByProductViewModel;
            model?.ExecuteSuggestionChosenCommand(args);
        }

        private void AutoSuggestBox_TextChanged(AutoSuggestBox sender, AutoSuggestBoxTextChangedEventArgs args)
        {
            var model = DataContext as WriteoffByProductViewModel;
            // Passes the box's current text rather than the event args, so the view model gets the
            // text after the edit.
            model?.ExecuteTextChangedCommand(sender.Text);
        }
    }
}
