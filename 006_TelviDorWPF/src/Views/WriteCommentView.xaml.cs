/*
 * Turns a pick in the suggestion list into a call to the view model's command, then clears the
 * selection so the same suggestion can be picked again.
 */
using System.Windows.Controls;
using TelviDor.Domain.Entities;
using TelviDor.WPF.ViewModels;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for WriteCommentView.xaml
    /// </summary>
    public partial class WriteCommentView
    {
        public WriteCommentView()
        {
            InitializeComponent();
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                var model = DataContext as WriteCommentViewModel;
                if (model is not null)
                {
                    var item = e.AddedItems[0] as SuggestionComment;
                    model.CommentSelected.Execute(item);
                }
            }

            // Setting this to null raises SelectionChanged again with no added items, so that
            // second pass only resets and sends nothing.
            ListBox.SelectedItem = null;
        }
    }
}
