/*
 * Code-behind for a user control with no logic except building its elements from the paired XAML.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// CreateUpdateSuggestionCommentView.xaml 的交互逻辑
    /// </summary>
    public partial class CreateUpdateSuggestionCommentView : UserControl
    {
        public CreateUpdateSuggestionCommentView()
        {
            InitializeComponent();
        }
    }
}
