/*
 * Code-behind that forwards AutoSuggestBox events to the WarehouseIncomeViewModel held in
 * DataContext. A chosen suggestion goes to ExecuteSuggestionChosenCommand, and typed text goes to
 * ExecuteTextChangedCommand.
 */
using TelviDor.WPF.ViewModels;
using ModernWpf.Controls;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Логика взаимодействия для WarehouseIncomeView.xaml
    /// </summary>
    public partial class WarehouseIncomeView : UserControl
    {
        public WarehouseIncomeView()
        {
            InitializeComponent();

        }

        private void AutoSuggestBox_SuggestionChosen(AutoSuggestBox sender, AutoSuggestBoxSuggestionChosenEventArgs args)
        {
            (DataContext as WarehouseIncomeViewModel)!.ExecuteSuggestionChosenCommand(args);
        }

        private void AutoSuggestBox_TextChanged(AutoSuggestBox sender, AutoSuggestBoxTextChangedEventArgs args)
        {
            // Only user typing is forwarded, so text changed by code or by picking a suggestion
            // causes no extra ExecuteTextChangedCommand call.
            if (args.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
            {
                (DataContext as WarehouseIncomeViewModel)!.ExecuteTextChangedCommand(sender.Text);
            }
        }

    }
}
