/*
 * Passes the suggestion box's events to the UpdateWarehouseIncomeViewModel in DataContext. Text a
 * user types goes to ExecuteTextChangedCommand, and a picked suggestion's event args go to
 * ExecuteSuggestionChosenCommand.
 */
using TelviDor.WPF.ViewModels;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for UpdateWarehouseIncomeView.xaml
    /// </summary>
    public partial class UpdateWarehouseIncomeView : UserControl
    {
        public UpdateWarehouseIncomeView()
        {
            InitializeComponent();
        }

        private void AutoSuggestBox_SuggestionChosen(ModernWpf.Controls.AutoSuggestBox sender, ModernWpf.Controls.AutoSuggestBoxSuggestionChosenEventArgs args)
        {
            (DataContext as UpdateWarehouseIncomeViewModel).ExecuteSuggestionChosenCommand(args);
        }

        private void AutoSuggestBox_TextChanged(ModernWpf.Controls.AutoSuggestBox sender, ModernWpf.Controls.AutoSuggestBoxTextChangedEventArgs args)
        {
            // Changes made by code, or by choosing a suggestion, are not forwarded, so only typing
            // reaches the view model as new text.
            if (args.Reason == ModernWpf.Controls.AutoSuggestionBoxTextChangeReason.UserInput)
            {
                (DataContext as UpdateWarehouseIncomeViewModel).ExecuteTextChangedCommand(sender.Text);
            }
        }
    }
}
