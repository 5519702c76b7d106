/*
 * Code-behind for a user control that just builds the elements declared in its paired XAML.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// MarkertPlaceGroupsListView.xaml 的交互逻辑
    /// </summary>
    public partial class MarkertPlaceGroupsListView : UserControl
    {
        public MarkertPlaceGroupsListView()
        {
            InitializeComponent();
        }
    }
}
